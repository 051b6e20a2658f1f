	/*
	 * Models an API reply as a status, an optional data object and a list of errors, read from and
	 * written back to JSON with the keys status, data and errors. ToJSON writes each error with
	 * code and message keys, the shape the AlreNorError JSON constructor reads, so a response can
	 * be rebuilt from its own output.
	 */
	using System.Collections.Generic;
	using System.Text;
	using AlreNor.Libs.JSON;
	using UnityEngine;

	namespace AlreNor.Services.DevTools.Request
	{
		/// <summary>
		/// Response from API.
		/// Errors is the list of errors contains in the Response.
		/// </summary>
		public class APIResponse : JSONBasedClass {
			public static readonly APIResponse SuccessResponse = new APIResponse(new JSONObject { { "status", (int)ALRENOR_STATUS.SUCCESS } });
			public static readonly APIResponse FailResponse = new APIResponse(new JSONObject { { "status", (int)ALRENOR_STATUS.ERROR } });
			
			// Properties
			public ALRENOR_STATUS Status { get; private set; }
			public JSONObject Data { get; private set; }
			public bool IsSuccess { get { return Status == ALRENOR_STATUS.SUCCESS; } }
			public List<AlreNorError> Errors { get; private set; }


			/// <summary>
			/// Starts from a copy of SuccessResponse's JSON, so a bare response reports success
			/// with no data and no errors.
			/// </summary>
			public APIResponse() : this(SuccessResponse.ToJSON()) {}
			
			public APIResponse(JSONObject json)
			{
				// The list must exist before Init runs, because Init only appends to it.
				Errors = new List<AlreNorError>();
				Init(json);
			}
			
			public override string ToString()
			{
				var buffer = new StringBuilder();
				buffer.Append("Status : ").Append(Status.ToString()).Append("\n");
				if(Data != null)
					buffer.Append("Data : ").Append(Data.ToString()).Append("\n");
				if(Errors.Count > 0)
					buffer.Append("Errors : [");
				foreach (var error in Errors)
				{
					buffer.Append("\tCode : ").Append(error.Code ).Append("\n")
						.Append("\tMessage : ").Append(error.Message).Append("\n");
				}
				if(Errors.Count > 0)
					buffer.Append("]");
				return buffer.ToString();
			}

			#region implemented abstract members of JSONBasedClass			

			public override void Init (JSONObject json)
			{
				Status = (ALRENOR_STATUS)json["status"].AsInt;
				Data = json["data"].AsObject;
				// Errors are appended, not replaced, so calling Init again adds the new errors to
				// those already held; a missing errors key adds none.
				var errors = json["errors"].AsArray;
				if (errors != null)
				{
					foreach (JSONNode error in errors)
					{
						Errors.Add(new AlreNorError((JSONObject)error));
					}
				}
			}
			
			public override JSONObject ToJSON ()
			{
				var errors = new JSONArray();
				foreach (var error in Errors)
				{
					var jsonError = new JSONObject { { "code", (int)error.Code }, { "message", error.Message } };
					errors.Add(jsonError);
				}
				
				var json = new JSONObject();
				json.Add("data", Data);
				json.Add("status", (int)Status);
				json.Add("errors",errors);
				
				return json;
			}
			#endregion
		}
	}
