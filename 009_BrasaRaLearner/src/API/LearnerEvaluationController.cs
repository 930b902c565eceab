/*
 * Returns an evaluation submission only to its owner; one whose user differs from the signed-in
 * user throws. The parameterless Get does nothing.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Learner.Models;
using System;
using System.Web.Http;

namespace BrasaRa.Learner.API
	{
	public class LearnerEvaluationController : _ApiControllerBase
		{
		public void Get()
			{ }

		public BrasaRa.DataObjects.SharedModels.EvaluationSubmission Get(int id)
			{
			DataObjects.SharedModels.EvaluationSubmission s = DataObjects.SharedModels.EvaluationSubmission.Get(id);
			if (s.User.ID != User.CurrentUserID)
				throw new Exception("Permission denied.  This evaluation belongs to someone else.");
			return s;
			}
		}
	}
