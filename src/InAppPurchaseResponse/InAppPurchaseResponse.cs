/*
 * Models the server reply to a store purchase check and the two platform request bodies.
 * RootObject's Payload carries a message, the avatar after the purchase, the matched Purchase and
 * a duplicate flag. The avatar tree repeats the shape used by other avatar replies but as separate
 * types in this namespace, so objects cannot be handed between namespaces without copying fields.
 * Debug and its parts describe server-side request diagnostics: SQL queries with bindings and
 * timings, a timer breakdown and version strings.
 */
using System;
using System.Collections.Generic;

namespace InAppPurchaseResponse
{

    [Serializable]
    public class RewardsCounters
    {
        public int video;
        public int woobi;
    }

    [Serializable]
    public class Notification
    {
        public bool game;
    }

    [Serializable]
    public class MobileData
    {
        public Notification notification;
    }

    [Serializable]
    public class Game
    {
        public bool enable;
        public int timer;
        public int step;
    }

    [Serializable]
    public class Ranking
    {
        public bool enable;
        public int timer;
    }

    [Serializable]
    public class Chest
    {
        public bool enable;
        public int timer;
    }

    [Serializable]
    public class Ads
    {
        public Game game;
        public Ranking ranking;
        public Chest chest;
    }

    [Serializable]
    public class Avatar
    {
        public int id;
        public string device_id;
        public string ad_id;
        public string udid;
        public object referral_code;
        public object referral_completed;
        public object referral_id;
        public int chapter_id;
        public string country;
        public int energy_daily;
        public int energy_premium;
        public int slot;
        public int rewards_points;
        public RewardsCounters rewards_counters;
        public int level;
        public object xp;
        public int notifications_unread;
        public MobileData mobile_data;
        public object rewarded_daily_at;
        public object rated_at;
        public string created_at;
        public string updated_at;
        public string name;
        public List<object> purchases;
        public Ads ads;
        public int counterVideoReward;
    }

    [Serializable]
    public class Purchase
    {
        public string id;
        public string name;
        public string sku;
        public string category;
        /// <summary>
        /// A double, so a store price such as 0.99 is held as binary floating point; round or
        /// format before display or equality checks.
        /// </summary>
        public double price;
        public string currency;
        public int reward;
        public int quantity;
    }

    [Serializable]
    public class Payload
    {
        public string message;
        public Avatar avatar;
        public Purchase purchase;
        /// <summary>
        /// Reads false when the key is absent, so a reply without it looks like a first-time
        /// purchase.
        /// </summary>
        public bool duplicate;
    }

    /// <summary>
    /// Token, Claims and Connection declare no fields, so any content under those keys is dropped;
    /// they only give the parent field a type.
    /// </summary>
    [Serializable]
    public class Token
    {
    }

    [Serializable]
    public class Claims
    {
    }

    [Serializable]
    public class Connection
    {
    }

    [Serializable]
    public class Query
    {
        public string sql;
        /// <summary>
        /// Bound parameter values for sql, typed object because they can be of any JSON type.
        /// </summary>
        public List<object> bindings;
        public double time;
        public Connection connection;
        public string connectionName;
    }

    [Serializable]
    public class Queries
    {
        public int counter;
        public List<Query> queries;
        /// <summary>
        /// A string here, while each Query.time is a double; parse before adding them up.
        /// </summary>
        public string time;
    }

    [Serializable]
    public class Timer
    {
        /// <summary>
        /// Every timing arrives as a string, so parse before doing arithmetic.
        /// </summary>
        public string bootstrap;
        public string request;
        public string request_job;
        public string total;
    }

    [Serializable]
    public class Version
    {
        public string date;
        public string number;
        public string releases;
    }

    [Serializable]
    public class Debug
    {
        public string resource;
        public string host;
        public Token token;
        public Claims claims;
        public Queries queries;
        public Timer timer;
        public Version version;
        public string phpversion;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }

    /// <summary>
    /// This is the Android request body. The iOS variant below sends transactionReceipt in place
    /// of purchaseToken, and its other two fields match.
    /// </summary>
    [Serializable]
    public class InputParamsAndroid
    {
        public string productId;
        public string purchaseToken;
        public string transactionId;
    }

    [Serializable]
    public class InputParamsIOS
    {
        public string productId;
        public string transactionReceipt;
        public string transactionId;
    }
}
