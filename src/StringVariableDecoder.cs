using System.Text.RegularExpressions;
using TalviNia;

/// <summary>
/// Expands ${id} tokens in popup text to the localised string of that id; unknown ids stay as
/// written.
/// </summary>
public static class StringVariableDecoder
{
	private static Regex s_variable = new Regex(@"\$\{([^}]*)\}");

	public static string Substitute(string text)
	{
		if (string.IsNullOrEmpty(text) || !LocManager.Exists)
		{
			return text;
		}
		return s_variable.Replace(text, delegate(Match match)
		{
			string id = match.Groups[1].Value;
			return LocManager.Instance.IsRegistered(id) ? LocManager.Instance.GetLocString(id) : match.Value;
		});
	}
}
