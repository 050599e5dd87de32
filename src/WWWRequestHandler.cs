/*
 * Sends load and save requests for player data as form posts to requestURL and hands the replies
 * to callbacks. Each public call builds a WWWRequest, which starts its transfer at once, and adds
 * it to requests. Update checks the list every frame and finishes and removes each request that is
 * done, has an error, or has outlived timeToLife. Every request carries a user id and a numeric
 * secret; both are created on first use and kept in PlayerPrefs. A server reply is a number code,
 * optionally followed by a backtick and the data.
 */
using UnityEngine;
using System.Collections.Generic;

public class WWWRequestHandler : MonoBehaviour {
	public const int LOAD = 0;
	public const int SAVE = 1;
	public const int SAVE_STATS = 2;
	
	public const string hashSplit = ">";
	
	public class WWWRequest
	{
		public const int SUCCESS = 0;
		public const int COULD_NOT_LOAD = 1;
		public const int BAD_REQUEST_STRING = 2;
		public const char responseDelimiter = '`';
		
		public WWW www;
		public int requestType = -1;
		public OnRequestCompleted onCompleted;
		public OnEventCompleted onTimeout;
		public OnRequestCompleted onFailedToConnect;
		public float currentLifeTime;
		public float timeToLife;
		
		/// <summary>
		/// Form fields U, S and R carry the user id, secret and request type. The data field D is
		/// sent only for SAVE and SAVE_STATS, so requestData is ignored for LOAD.
		/// </summary>
		public WWWRequest(string URL, string userID, string userSecret, int requestType, string requestData, float timeToLife, OnRequestCompleted onCompleted, OnEventCompleted onTimeout, OnRequestCompleted onFailedToConnect)
		{
			this.requestType = requestType;
			this.onCompleted = onCompleted;
			this.onFailedToConnect = onFailedToConnect;
			this.onTimeout = onTimeout;
			this.timeToLife = timeToLife;
			WWWForm form = new WWWForm();
			form.AddField("U", userID);
			form.AddField("S", userSecret);
			form.AddField("R", requestType);
			if(requestType == SAVE || requestType == SAVE_STATS)
			{
				form.AddField("D", requestData);
			}
			// Creating the WWW starts the request at once.
			www = new WWW(URL, form);
		}
		
		private void Complete(string data)
		{
			if(onCompleted != null)
			{
				onCompleted(data);
			}
		}
		
		private void Timeout()
		{
			if(onTimeout != null)
			{
				onTimeout();
			}
		}
		
		private void Fail()
		{
			if(onFailedToConnect != null)
			{
				onFailedToConnect(www.error);
			}
		}
		
		
		public void Finish()
		{
			// Errors are checked before the timeout, and both are checked before the reply is
			// read.
			if(HasFailed())
			{
				Fail();
				return;
			}
			if(HasTimedOut())
			{
				Timeout();
				return;
			}
			// For example, a LOAD reply "0`abc" splits into "0" and "abc", so onCompleted receives
			// "abc"; a reply of "0" alone fails because the data part is missing.
			string[] requestResponse = www.text.Split(responseDelimiter);
			
			// A first part that is not a number fails; a numeric code other than 0, 1 or 2 calls
			// no callback.
			int code = -1;
			if(int.TryParse(requestResponse[0], out code))
			{
				if(code == SUCCESS)
				{
					// A successful SAVE calls onCompleted with null; success for any other request
					// type goes to Fail.
					if(requestType == LOAD)
					{
						if(requestResponse.Length < 2)
						{
							Fail();
							return;
						}
						Complete(requestResponse[1]);
					}
					
					else if(requestType == SAVE)
					{
						Complete(null);
					}
					
					else Fail();
				}
				
				else if(code == COULD_NOT_LOAD)
				{
					Fail();
				}
				
				else if(code == BAD_REQUEST_STRING)
				{
					Fail();
				}
			}
			else
			{
				Fail();
			}
		}
		
		public bool IsComplete()
		{
			// True once the transfer is done, has an error, or its lifetime has reached
			// timeToLife.
			return IsFinished() || HasFailed() || HasTimedOut();
		}
		
		
		public bool IsFinished()
		{
			return www.isDone;
		}
		
		public bool HasFailed()
		{
			return(!string.IsNullOrEmpty(www.error));
		}
		
		public bool HasTimedOut()
		{
			return currentLifeTime >= timeToLife;
		}
		
		public void Update(float deltaTime)
		{
			// The lifetime grows only through this method.
			currentLifeTime += deltaTime;
		}	
	};
	
	public List<WWWRequest> requests = new List<WWWRequest>();
	

	public string requestURL;
	public float timeToLife = 15.0f;
	
	string uID_key = "UIDK";
	string secret_key = "USEC";
	
	public void LoadData(OnRequestCompleted onCompleted, OnEventCompleted onTimeout, OnRequestCompleted onFailedToConnect)
	{
		WWWRequest request = new WWWRequest(requestURL, GetUserID(), GetUserSecret(), LOAD, null, timeToLife,  onCompleted, onTimeout, onFailedToConnect);
		requests.Add(request);
	}

	public void FailRequest(OnRequestCompleted onCompleted, OnEventCompleted onTimeout, OnRequestCompleted onFailedToConnect)
	{
		WWWRequest request = new WWWRequest(string.Empty, string.Empty, string.Empty, LOAD, null, timeToLife,  onCompleted, onTimeout, onFailedToConnect);
		// Builds a LOAD request with an empty URL, user id and secret, so its outcome reaches the
		// callbacks through the same Finish path as a real request.
		requests.Add(request);
	}
	public void SaveData(string saveString, OnRequestCompleted onCompleted, OnEventCompleted onTimeout, OnRequestCompleted onFailedToConnect)
	{
		WWWRequest request = new WWWRequest(requestURL, GetUserID(), GetUserSecret(), SAVE, saveString, timeToLife, onCompleted, onTimeout, onFailedToConnect);
		requests.Add(request);
	}
	
	public void SaveStats(string statString)
	{
		// The posted text is the result of Encryption.EncryptString on the stats, then hashSplit,
		// then the plain stats; no callbacks are attached.
		statString = Encryption.EncryptString(statString) + hashSplit + statString;
		WWWRequest request = new WWWRequest(requestURL, GetUserID(), GetUserSecret(), SAVE_STATS, statString, timeToLife, null, null, null);
		requests.Add(request);		
	}
	
	public string GetUserID()
	{
		// Created once with Encryption.GetGUID and saved, so later calls return the same id.
		if(!PlayerPrefs.HasKey(uID_key))
		{
			string id = Encryption.GetGUID();
			PlayerPrefs.SetString(uID_key, id);
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(uID_key);
	}
	
	public string GetUserSecret()
	{
		if(!PlayerPrefs.HasKey(secret_key))
		{
			byte[] randomBytes = new byte[4];
			using(System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
			{
				rng.GetBytes(randomBytes);
			}
			// Four random bytes read as an unsigned int, then taken modulo 1000, give a number
			// from 0 to 999, stored as a string.
			int secret = (int)(System.BitConverter.ToUInt32(randomBytes, 0) % 1000);
			PlayerPrefs.SetString(secret_key, "" + secret);
			PlayerPrefs.Save();
		}
		return PlayerPrefs.GetString(secret_key);
	}
	
	void Update()
	{
		for(int i = 0; i < requests.Count; i++)
		{
			requests[i].Update(Time.deltaTime);
			if(requests[i].IsComplete())
			{
				requests[i].Finish();
				// Lowering i after RemoveAt keeps the element that moved into slot i from being
				// skipped.
				requests.RemoveAt(i);
				--i;
			}
		}
	}
	
	static WWWRequestHandler instance = null;
	
	/// <summary>
	/// Found once and cached; ClearInstance forces a new search.
	/// </summary>
	public static WWWRequestHandler GetInstance()
	{
		if(instance == null)
		{
			instance = FindObjectOfType(typeof(WWWRequestHandler)) as WWWRequestHandler;
		}
		return instance;
	}
	
	public static void ClearInstance()
	{
		instance = null;
	}
}
