/*
 * Defines the login reply and the request bodies for several sign-in routes. RootObject's Payload
 * carries a message, a token string and the User profile record. The request classes differ in
 * which credentials accompany adId: none, Facebook identity with access token, email with
 * password, or those plus a username for signup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LoginResponse {
    [Serializable]
    public class Media {
        public string picture;
        public string cover;
    }

    /// <summary>
    /// No fields, so whatever the server sends under logged_at is discarded.
    /// </summary>
    [Serializable]
    public class LoggedAt {
    }

    [Serializable]
    public class User {
        public int id;
        /// <summary>
        /// Unity's JsonUtility does not serialize object or List&lt;object&gt; fields, so these
        /// stay null if that serializer reads the reply.
        /// </summary>
        public object device_id;
        public string ad_id;
        public bool guest;
        public string email;
        public string ip;
        public string country;
        public string username;
        public object gender;
        public object firstname;
        public object lastname;
        public string birthday;
        public int currency_soft;
        public int currency_hard;
        public Media media;
        public List<int> game_played_ids;
        public int purchases;
        public object facebook_id;
        public object referral_code;
        public object referral_completed;
        public object referral_id;
        public object description;
        public int notifications_unread;
        public object platforms;
        public object reset_password_code;
        public int state;
        public bool email_notification;
        public object password_reset_at;
        public object activated_at;
        public LoggedAt logged_at;
        public string created_at;
        public List<object> transactions;
    }

    [Serializable]
    public class Payload {
        public string message;
        public string token;
        public User user;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }

    [Serializable]
	public class InputParams {
		public string adId;

	    /// <summary>
	    /// Returns indented JSON from JsonUtility with prettyPrint on, so adId "x" yields a
	    /// multi-line object with one adId key, handy for logging.
	    /// </summary>
	    public override string ToString()
	    {
	        return JsonUtility.ToJson(this, true);
	    }
	}

	[Serializable]
	public class FBInputParams {
		public string facebook_id;

		public string email;
		public string adId;
		public string username;
		public string accessToken;
	}

	[Serializable]
	public class WelsanoLoginInputParams {
		public string email;
		public string password;
		public string adId;
	}

	[Serializable]
	public class WelsanoSignupInputParams {
		public string email;
		public string password;
		public string adId;
		public string username;
	}
}
