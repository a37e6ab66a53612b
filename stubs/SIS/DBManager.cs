// Stand-in for the SIS in-app billing plug-in's DBManager (no store here): nothing is bought unless a test marks it; funds are kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace SIS {
	public static class DBManager {
		static readonly HashSet<string> purchased = new HashSet<string>();
		static readonly Dictionary<string, int> funds = new Dictionary<string, int>();

		static DBManager() {
			Host.OnReset += () => { purchased.Clear(); funds.Clear(); };
		}

		public static bool isPurchased(string id) {
			return purchased.Contains(id);
		}

		/// Tests only: marks an item as bought.
		public static void SetPurchased(string id) {
			purchased.Add(id);
		}

		public static void IncreaseFunds(string currency, int amount) {
			funds[currency] = GetFunds(currency) + amount;
		}

		public static int GetFunds(string currency) {
			int amount;
			return funds.TryGetValue(currency, out amount) ? amount : 0;
		}
	}
}
