// The library's own strings are hidden; no text is stored here. Each member returns a stable
// key of its own (its name), so that a writer and a reader of the same member agree.
namespace Localization
{
	/// <summary>
	/// Every literal equals its member's name, so no two members share a key. A new member must
	/// keep that rule, or two members would return the same key.
	/// </summary>
	internal static class StringTable
	{
		/// <summary>
		/// Renaming a member while keeping its literal keeps the key; changing the literal changes
		/// the key for writer and reader alike.
		/// </summary>
		internal static string ReadFilenameElement() { return "ReadFilenameElement"; }
		internal static string ReadLicenseWarningText() { return "ReadLicenseWarningText"; }
		internal static string ReadPointSeparator() { return "ReadPointSeparator"; }
		internal static string ReadText1() { return "ReadText1"; }
		internal static string ReadText2() { return "ReadText2"; }
		internal static string ReadText3() { return "ReadText3"; }
		internal static string ReadText4() { return "ReadText4"; }
		internal static string ReadText5() { return "ReadText5"; }
		internal static string ReadText6() { return "ReadText6"; }
		internal static string ReadText7() { return "ReadText7"; }
		internal static string ReadText8() { return "ReadText8"; }
		internal static string ReadText9() { return "ReadText9"; }
		internal static string ReadText10() { return "ReadText10"; }
		internal static string ReadText11() { return "ReadText11"; }
		internal static string ReadText12() { return "ReadText12"; }
		internal static string ReadText13() { return "ReadText13"; }
		internal static string ReadText14() { return "ReadText14"; }
		internal static string ReadText15() { return "ReadText15"; }
		internal static string ReadText16() { return "ReadText16"; }
		internal static string ReadText17() { return "ReadText17"; }
		internal static string ReadText18() { return "ReadText18"; }
		internal static string ReadText19() { return "ReadText19"; }
		internal static string ReadText20() { return "ReadText20"; }
		internal static string ReadText21() { return "ReadText21"; }
		internal static string ReadText22() { return "ReadText22"; }
		internal static string ReadText23() { return "ReadText23"; }
		internal static string ReadText24() { return "ReadText24"; }
		internal static string ReadText27() { return "ReadText27"; }
		internal static string ReadText75() { return "ReadText75"; }
		internal static string ReadText76() { return "ReadText76"; }
		internal static string ReadText77() { return "ReadText77"; }
		internal static string SchemaNotSupportedText() { return "SchemaNotSupportedText"; }
		internal static string ΐ() { return "ΐ"; }
		/// <summary>
		/// Returns the same text as ResourceStrings.Α, so the two members give equal keys although
		/// they belong to different classes.
		/// </summary>
		internal static string Α() { return "Α"; }
		internal static string Β() { return "Β"; }
		internal static string Γ() { return "Γ"; }
		internal static string Δ() { return "Δ"; }
		internal static string Ε() { return "Ε"; }
		internal static string Ζ() { return "Ζ"; }
		internal static string Η() { return "Η"; }
		internal static string Θ() { return "Θ"; }
		internal static string Ι() { return "Ι"; }
		internal static string Κ() { return "Κ"; }
		internal static string Λ() { return "Λ"; }
		internal static string Μ() { return "Μ"; }
		internal static string Ξ() { return "Ξ"; }
		internal static string Ο() { return "Ο"; }
		internal static string Σ() { return "Σ"; }
		internal static string Τ() { return "Τ"; }
		internal static string Υ() { return "Υ"; }
		internal static string Φ() { return "Φ"; }
		internal static string Χ() { return "Χ"; }
		/// <summary>
		/// Ό, Ύ and Ώ carry an accent and differ from plain Ο and Υ. Stripping accents or changing
		/// case would make keys collide, as with ΐ and Ι.
		/// </summary>
		internal static string Ό() { return "Ό"; }
		internal static string Ύ() { return "Ύ"; }
		internal static string Ώ() { return "Ώ"; }
	}
}
