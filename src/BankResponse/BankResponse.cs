/*
 * Data classes for the bank answer: the purchasable items and the best product's index, under the
 * shared poco envelope.
 */
using System;
using System.Collections.Generic;

namespace BankResponse
{
    [Serializable]
    public class Item
    {
        public string id;
        public string title;
        public int reward;
        public double price;
        public int bonus;
        public int displayOrder;
    }

    [Serializable]
    public class Payload
    {
        public List<Item> items;
        public int bestProductIndex;
    }

    [Serializable]
    public class RootObject : poco.BaseRootObject
    {
        public Payload payload;
    }
}
