/*
 * Exposes the learner-site admin settings: reading them, saving them, and saving, restoring or
 * deleting a logo. Every write endpoint checks that the caller is a US administrator and throws
 * "Permission Denied" before any change is made; the read endpoint has no check.
 */
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace BrasaRa.Learner.API
	{
	public class LearnerAdminController : _ApiControllerBase
		{
		public LearnerAdminModel Get()
			{
			return LearnerAdminModel.Get();
			}

		[HttpPost]
		public void Save(LearnerAdminModel.SaveModel m)
			{
			if (!DataObjects.UserRole.userIsUSAdministrator())
				throw new Exception("Permission Denied");

			m.Save();
			}

		[HttpPost]
		public HttpResponseMessage SaveLogo()
			{
			if (!DataObjects.UserRole.userIsUSAdministrator())
				throw new Exception("Permission Denied");

			NameValueCollection form = HttpContext.Current.Request.Form;

			// The id and css come from the raw posted form rather than from model binding, and -1
			// is passed to ToInt as the fallback.
			int id = form.Get("id").ToInt(-1);
			string css = form.Get("css");

			string s=LearnerAdminModel.SaveLogo(id, css);
			// The string from SaveLogo goes back as a plain UTF-8 text body, not as a serialized
			// JSON value.
			HttpResponseMessage r = new HttpResponseMessage(HttpStatusCode.OK);
			r.Content = new StringContent(s, Encoding.UTF8, "text/plain");
			return r;
			}
		
		[HttpGet]
		public string RestoreDefaultLogo(int id)
			{
			if (!DataObjects.UserRole.userIsUSAdministrator())
				throw new Exception("Permission Denied");

			return LearnerAdminModel.RestoreDefaultLogo(id);
			}

		[HttpGet]
		public void DeleteLogo(int id)
			{
			if (!DataObjects.UserRole.userIsUSAdministrator())
				throw new Exception("Permission Denied");

			LearnerAdminModel.DeleteLogo(id);
			}
		}
	}
