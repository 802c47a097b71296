/*
 * IsValidEmail matches the whole string against one address pattern. DomainMapper rebuilds a match
 * from group 1 and the IDN ASCII form of group 2, and sets invalid when the conversion throws.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

public class RegexUtilities
{
	private bool invalid = false;
	
	public static bool IsValidEmail(string strIn)
	{
		return Regex.IsMatch(strIn, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
	}
		
	private string DomainMapper(Match match)
	{
		IdnMapping idn = new IdnMapping();
		
		string domainName = match.Groups[2].Value;
		try {
			domainName = idn.GetAscii(domainName);
		}
		catch (ArgumentException) {
			invalid = true;
		}
		return match.Groups[1].Value + domainName;
	}
	
}
