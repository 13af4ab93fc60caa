/*
 * Checks that items added through the IDictionary interface, with Add or the indexer, appear in
 * the dictionary's own Count, ContainsKey and Keys.
 */
using System.Collections.Generic;
using Torrira.Business.Collections;
using Xunit;

namespace Torrira.Tests
{
    public class MostUsedItemDictionaryTests
    {
        /// <summary>
        /// Smallest IMostUsedItem the dictionary accepts; both items use a usage of 1.
        /// </summary>
        private class Item : IMostUsedItem
        {
            public long CapacityUsage { get; set; }
        }

        [Fact]
        public void ItemsAddedThroughTheDictionaryInterfaceAreTheDictionarysOwn()
        {
            MostUsedItemDictionary<string, Item> items = new MostUsedItemDictionary<string, Item>();
            IDictionary<string, Item> dictionary = items;
            dictionary.Add("a", new Item { CapacityUsage = 1 });
            dictionary["b"] = new Item { CapacityUsage = 1 };

            Assert.Equal(2, items.Count);
            Assert.True(items.ContainsKey("a"));
            Assert.True(dictionary.Remove("b"));
            // Compares Keys as a sequence, so "a" must be the only key left.
            Assert.Equal(new[] { "a" }, items.Keys);
        }
    }
}
