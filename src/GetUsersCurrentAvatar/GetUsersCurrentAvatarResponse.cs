/*
 * Describes an avatar record returned by the server. RootObject holds a Payload with the avatar's
 * ids, energy counts, level, rewards counters, notification settings and per-feature ad settings,
 * each with enable and timer (game also has step). No class here carries [Serializable], so a
 * serializer that needs that attribute for nested types, such as Unity's JsonUtility, would leave
 * nested objects such as payload unset.
 */
namespace GetUsersCurrentAvatar
{
    public class RewardsCounters
    {
        public int video;
        public int woobi;
    }

    public class Notification
    {
        public bool game;
    }

    public class MobileData
    {
        public Notification notification;
    }

    public class Game
    {
        public bool enable;
        public int timer;
        public int step;
    }

    public class Ranking
    {
        public bool enable;
        public int timer;
    }

    public class Chest
    {
        public bool enable;
        public int timer;
    }

    public class Ads
    {
        public Game game;
        public Ranking ranking;
        public Chest chest;
    }

    public class Payload
    {
        public int id;
        public string device_id;
        public string ad_id;
        public string udid;
        /// <summary>
        /// Fields typed object leave the JSON value's type open; check the runtime type before
        /// casting.
        /// </summary>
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
        public System.Collections.Generic.List<object> purchases;
        public Ads ads;
        /// <summary>
        /// Field names are the JSON keys, so renaming one stops it from being filled.
        /// </summary>
        public int counterVideoReward;
    }

    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
