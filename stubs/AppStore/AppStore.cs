// Stand-in for the platform app store behind the game's IAPManager: answers unpaid unless a test's own call says otherwise.
using System;

/// <summary>
/// The app store. By default (and after AnswerPaid(false)) every purchase fails and no price is known; only a
/// test's own AnswerPaid(true) makes it answer paid.
/// </summary>
public static class AppStore
{
	private static bool s_Paid;
	private static readonly string[] s_Tiers = { "$0.99", "$4.99", "$9.99", "$19.99", "$49.99", "$99.99" };

	/// <summary>Whether purchases go through (test use only).</summary>
	public static void AnswerPaid(bool paid)
	{
		s_Paid = paid;
	}

	/// <summary>"" while unpaid; otherwise the price tier named by the id's trailing number (1 = $0.99, 2 = $4.99, ...).</summary>
	public static string GetPrice(string productId)
	{
		if (!s_Paid || string.IsNullOrEmpty(productId))
		{
			return "";
		}
		int i = productId.Length;
		while (i > 0 && char.IsDigit(productId[i - 1]))
		{
			i--;
		}
		int n = i < productId.Length ? int.Parse(productId.Substring(i)) : 1;
		return s_Tiers[Math.Max(0, Math.Min(n, s_Tiers.Length) - 1)];
	}

	/// <summary>Answers at once: false (the purchase fails) while unpaid, true when paid.</summary>
	public static void Purchase(string productId, Action<bool> onResult)
	{
		onResult(s_Paid);
	}
}
