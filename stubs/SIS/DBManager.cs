// Stand-in for the SIS in-app billing plug-in's DBManager (no store here): nothing is bought; funds are kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace SIS {
	public static class DBManager {
		static readonly Dictionary<string, int> funds = new Dictionary<string, int>();

		static DBManager() {
			Host.OnReset += () => funds.Clear();
		}

		public static bool isPurchased(string id) {
			return false;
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
