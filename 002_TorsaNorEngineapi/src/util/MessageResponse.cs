/*
 * Sends a text message as a JSON MessageSchema body, turning the given integer status into the
 * response's HttpStatusCode.
 */
using System;
using Nancy;
using Nancy.Responses;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.util {
    public class MessageResponse : JsonResponse
    {
        public MessageResponse(string message, int status) : base(BuildMessage(message), new DefaultJsonSerializer())
        {
            this.StatusCode = (HttpStatusCode)status;
        }

        static MessageSchema BuildMessage(String message)
        {
            return new MessageSchema() {
                Message = message
            };
        }
    }
}
