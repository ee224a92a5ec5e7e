/*
 * Serializable reply to opening a chest: Payload carries an opened string, the avatar record after
 * opening and the list of granted items. Each Item gives a type, an energyType, an integer value
 * and an asset string. The avatar classes copy the shape from InAppPurchaseResponse and
 * GetUsersCurrentAvatar field for field but are separate types, so values cannot move between
 * those namespaces without copying.
 */
using System;
using System.Collections.Generic;

namespace RandomChestResponse.Open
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
    public class Item
    {
        public string type;
        public string energyType;
        /// <summary>
        /// An int, so amounts are whole numbers; an absent key leaves 0.
        /// </summary>
        public int value;
        public string asset;
    }

    [Serializable]
    public class Payload
    {
        /// <summary>
        /// Arrives as a string, not a bool, so compare its text rather than treating it as a flag.
        /// </summary>
        public string opened;
        public Avatar avatar;
        public List<Item> items;
    }

    [Serializable]
    public class RootObject: poco.BaseRootObject
    {
        public Payload payload;
    }
}
