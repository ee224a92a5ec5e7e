/*
 * Models the reply to an avatar username change: the payload returns the username and the full
 * Avatar record. The avatar tree matches the one in GetUsersCurrentAvatar except in types:
 * referral_completed is an object holding PA.facebook_like, referral_id and xp are ints,
 * referral_code is a string, and device_id and udid are object. No class carries [Serializable].
 */
using System.Collections.Generic;

namespace PutAvatarUsernameResponse
{
    public class PA
    {
        public int facebook_like;
    }

    /// <summary>
    /// Maps JSON of the form {"PA": {"facebook_like": n}}.
    /// </summary>
    public class ReferralCompleted
    {
        public PA PA;
    }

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

    public class Avatar
    {
        public int id;
        public object device_id;
        public string ad_id;
        public object udid;
        public string referral_code;
        public ReferralCompleted referral_completed;
        public int referral_id;
        public int chapter_id;
        public string country;
        public int energy_daily;
        public int energy_premium;
        public int slot;
        public int rewards_points;
        public RewardsCounters rewards_counters;
        public int level;
        /// <summary>
        /// Being int, xp reads 0 when the key is absent, unlike the object-typed xp in other avatar
        /// shapes, which reads null.
        /// </summary>
        public int xp;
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
    public class Payload
    {
        public string username;
        public Avatar avatar;
    }

    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
