// Stand-in for the package Nancy (1.x): the request pipelines (before, after, on error) and application start hooks.
using System;
using System.Collections.Generic;

namespace Nancy.Bootstrapper
{
    /// <summary>Hooks run before a route; the first that returns a response ends the request with it.</summary>
    public class BeforePipeline
    {
        /// <summary>
        /// Items here are plain delegates; Nancy's BeforePipeline also holds named items, which can
        /// be replaced, and async items.
        /// </summary>
        private readonly List<Func<NancyContext, Response>> items = new List<Func<NancyContext, Response>>();

        public IEnumerable<Func<NancyContext, Response>> PipelineItems { get { return items; } }

        public void AddItemToEndOfPipeline(Func<NancyContext, Response> item)
        {
            items.Add(item);
        }

        public void AddItemToStartOfPipeline(Func<NancyContext, Response> item)
        {
            items.Insert(0, item);
        }

        public Response Invoke(NancyContext context)
        {
            foreach (var item in items)
            {
                var response = item(context);
                if (response != null)
                {
                    return response;
                }
            }
            return null;
        }

        public static BeforePipeline operator +(BeforePipeline pipeline, Func<NancyContext, Response> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }
    }

    /// <summary>Hooks run, in order, once the response is made.</summary>
    public class AfterPipeline
    {
        private readonly List<Action<NancyContext>> items = new List<Action<NancyContext>>();

        public IEnumerable<Action<NancyContext>> PipelineItems { get { return items; } }

        /// <summary>
        /// Items can only be appended here; Nancy's AfterPipeline can also insert at the start and
        /// also accepts named and async items.
        /// </summary>
        public void AddItemToEndOfPipeline(Action<NancyContext> item)
        {
            items.Add(item);
        }

        public void Invoke(NancyContext context)
        {
            foreach (var item in items)
            {
                item(context);
            }
        }

        public static AfterPipeline operator +(AfterPipeline pipeline, Action<NancyContext> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }
    }

    /// <summary>Hooks run when a hook or route throws; the first response that is not null answers the request.</summary>
    public class ErrorPipeline
    {
        private readonly List<Func<NancyContext, Exception, dynamic>> items = new List<Func<NancyContext, Exception, dynamic>>();

        public IEnumerable<Func<NancyContext, Exception, dynamic>> PipelineItems { get { return items; } }

        public void AddItemToEndOfPipeline(Func<NancyContext, Exception, dynamic> item)
        {
            items.Add(item);
        }

        public Response Invoke(NancyContext context, Exception exception)
        {
            foreach (var item in items)
            {
                object result = item(context, exception);
                if (result != null)
                {
                    return Routing.ResultConverter.ToResponse(result, context);
                }
            }
            return null;
        }

        public static ErrorPipeline operator +(ErrorPipeline pipeline, Func<NancyContext, Exception, dynamic> item)
        {
            pipeline.AddItemToEndOfPipeline(item);
            return pipeline;
        }
    }

    public interface IPipelines
    {
        BeforePipeline BeforeRequest { get; set; }

        AfterPipeline AfterRequest { get; set; }

        ErrorPipeline OnError { get; set; }
    }

    public class Pipelines : IPipelines
    {
        public Pipelines()
        {
            BeforeRequest = new BeforePipeline();
            AfterRequest = new AfterPipeline();
            OnError = new ErrorPipeline();
        }

        public BeforePipeline BeforeRequest { get; set; }

        public AfterPipeline AfterRequest { get; set; }

        public ErrorPipeline OnError { get; set; }
    }

    /// <summary>Found by the bootstrapper in the loaded assemblies and called once at start.</summary>
    public interface IApplicationStartup
    {
        void Initialize(IPipelines pipelines);
    }

    public interface INancyBootstrapper
    {
        void Initialise();

        INancyEngine GetEngine();
    }

    public interface INancyEngine
    {
        NancyContext HandleRequest(Request request);
    }
}
