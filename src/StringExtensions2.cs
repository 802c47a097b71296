/*
 * Text helpers for Unity code: gzip compression into a ByteArray, splitting "bundle:asset"
 * references, counting visible characters, and expanding markup and placeholder tokens.
 * ApplyMacros turns tag markup into bracket codes and then calls ApplySubs, which fills {…}
 * placeholders from the current player's heroes and buildings. getLengthNoMacros skips the same
 * bracketed codes that ApplyMacros emits. BoundingRectangle is a separate integer rectangle kept
 * alongside these helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

public class BoundingRectangle
{
	public int MinX;
	public int MinY;
	public int MaxX;
	public int MaxY;

	/// <summary>
	/// Arguments come as minX, maxX, minY, maxY, not in field order, so new BoundingRectangle(0,
	/// 10, 0, 5) spans x 0–10 and y 0–5.
	/// </summary>
	public BoundingRectangle(int minX, int maxX, int minY, int maxY)
	{
		this.MinX = minX;
		this.MinY = minY;
		this.MaxX = maxX;
		this.MaxY = maxY;
	}

	/// <summary>
	/// Every bound is inclusive: with MinX 0 and MaxX 10, x = 10 is inside and x = 11 is not.
	/// </summary>
	public bool Contains(int x, int y)
	{
		if (x < MinX)
			return false;
		if (x > MaxX)
			return false;
		if (y < MinY)
			return false;
		if (y > MaxY)
			return false;

		return true;
	}
}


public static class StringExtensions2
{
    //------------------------------------------------------------
    public static ByteArray Zip( this string str )
    {
        // The UTF-8 bytes of str are what get compressed, so decompressing yields those bytes, not
        // characters.
        byte[] compressThisBytes = System.Text.Encoding.UTF8.GetBytes( str );

        using( var input = new MemoryStream( compressThisBytes ) )
        {
            using( var output = new MemoryStream() )
            {
                // Disposing the gzip stream before output.ToArray writes out the end of the gzip
                // data, and MemoryStream.ToArray still works after the stream is closed.
                using( var gzip = new GZipOutputStream( output ) )
                    gzip.Write( compressThisBytes, 0, compressThisBytes.Length );

                return new ByteArray() { Bytes = output.ToArray() };
            }
        }
    }
    //------------------------------------------------------------
    public static bool ContainsSwearWord(this string str)
    {
        bool isPoorLanguage = false;
        return isPoorLanguage;
    }
    //---------------------------------------------------------------
    public static string GetBundleName( this string str)
    {
        // Split always yields at least one element, so this returns the text before the first
        // colon: "ui:icon" gives "ui", and a string with no colon comes back whole.
        string[] sArr = str.Split(':');
        if (sArr.Length > 0)
            return str.Split(':')[0];

        return str;
    }
    //---------------------------------------------------------------
    public static int CountNewlines( this string s)
    {
        // Only '\n' is counted, so "\r\n" counts once and a lone '\r' not at all.
        int length = s.Length;
        int retVal = 0;

        for (int i = 0; i < length; i++)
        {
            if (s[i] == '\n')
            {
                retVal++;
            }
        }

        return retVal;
    }
    //---------------------------------------------------------------
    public static string GetAssetName(this string str)
    {
        // "ui:icon" gives "icon". With more colons only the second piece is returned, so "a:b:c"
        // gives "b"; with no colon the result is null.
        string[] sArr = str.Split(':');
        if (sArr.Length > 1)
            return str.Split(':')[1];

        return null;
    }
    //---------------------------------------------------------------
    public static string GenerateShortUniqueId()
    {
        // The 16 GUID bytes encode to 24 Base64 characters ending in "==", which may include '+'
        // and '/'.
        System.Guid g = System.Guid.NewGuid();
        string GuidString = System.Convert.ToBase64String(g.ToByteArray());
        return GuidString;
    }
    //---------------------------------------------------------------
    public static int getLengthNoMacros(this string str)
    {
        // Counts characters outside square-bracket codes, so "[b]Hi[/b]" gives 2. A '[' inside a
        // code is ignored until the first ']', and an unclosed '[' hides the rest of the string.
        int retVal = 0;
        bool inMacro = false;

        for (int i = 0; i < str.Length; i++)
        {
            if (inMacro)
            {
                if (str[i] == ']')
                    inMacro = false;

                continue;
            }
            else
            {
                if (str[i] == '[')
                {
                    inMacro = true;
                }
                else
                {
                    retVal++;
                }
            }
        }

        return retVal;
    }    
    //---------------------------------------------------------------
    public static string ReplaceFirst(this string text, string search, string replace)
    {
        // Only the first match is replaced: "a-b-c" with "-" and "+" gives "a+b-c". An empty
        // search is found at position 0, so replace is prepended.
        int pos = text.IndexOf(search);
        if (pos < 0)
        {
            return text;
        }
        return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
    }
    //---------------------------------------------------------------
    public static string ApplyMacros(this string str)
    {
        if (str == null)
        {
            return null;
        }   
        string retVal = str;
        // All closing colour tags become the white code, so "<red>Hot</red>" gives
        // "[CC0000]Hot[FFFFFF]", and the final prefix makes the text start white.
        retVal = retVal.Replace("\\n", "\n");
        retVal = retVal.Replace("<black>", "[FFFFFF]");
        retVal = retVal.Replace("</black>", "[FFFFFF]");
        retVal = retVal.Replace("</white>", "[FFFFFF]");
        retVal = retVal.Replace("</gold>", "[FFFFFF]");
        retVal = retVal.Replace("</orange>", "[FFFFFF]");
        retVal = retVal.Replace("</red>", "[FFFFFF]");
        retVal = retVal.Replace("</purple>", "[FFFFFF]");
        retVal = retVal.Replace("</blue>", "[FFFFFF]");
        retVal = retVal.Replace("</green>", "[FFFFFF]");
        retVal = retVal.Replace("</teal>", "[FFFFFF]");
        retVal = retVal.Replace("<underline>", "[u]");
        retVal = retVal.Replace("<bold>", "[b]");
        retVal = retVal.Replace("<strike>", "[s]");
        retVal = retVal.Replace("<italic>", "[i]");
        retVal = retVal.Replace("</italic>", "[/i]");
        retVal = retVal.Replace("</strike>", "[/s]");
        retVal = retVal.Replace("</bold>", "[/b]");
        retVal = retVal.Replace("</underline>", "[/u]");
        retVal = retVal.Replace("<white>", "[FFFFFF]");
        retVal = retVal.Replace("<gold>", "[FFCC33]");
        retVal = retVal.Replace("<orange>", "[FF9900]");
        retVal = retVal.Replace("<red>", "[CC0000]");
        retVal = retVal.Replace("<purple>", "[9900CC]");
        retVal = retVal.Replace("<blue>", "[0099CC]");
        retVal = retVal.Replace("<green>", "[00CC33]");
        retVal = retVal.Replace("<teal>", "[028482]");
        // Placeholders are expanded after the markup, so any tags inside the substituted text are
        // not converted.
        retVal = retVal.ApplySubs();

        return "[FFFFFF]" + retVal;               // default to white;
    }
    //---------------------------------------------------------------
    public static string ApplySubs(this string str)
    {
        if (str == null)
        {
            return null;
        }

        string retVal = str;

        retVal = retVal.Replace("\\n", "\n");

        // With no player, only the newline escape above is applied and every {…} token is left as
        // it is.
        if( GameState.Player != null )
        {
            //Put dynamic parsing in here
            if(retVal.Contains("{HeroClass}"))
            {
                // InitialHero is used with the indexer and no ContainsKey check, so it is expected
                // to be a key in Heroes.
                EntityPersistentData heroEP = GameState.Player.Heroes[GameState.Player.InitialHero];
                retVal = retVal.Replace( "{HeroClass}", JB.Loc(heroEP.EntityTemplateId,"Classes") );
            }

            if (retVal.Contains("{SecondaryClass}"))
            {                               
                EntityPersistentData hero2EP = null; 

                // The second hero may be missing from Heroes. In that case the residents of every
                // fixture with template id "e_building_inn_01" are searched by EntityId. break
                // leaves only the resident loop, so later inns are still scanned and a later match
                // replaces an earlier one.
                if( GameState.Player.Heroes.ContainsKey(GameState.Player.SecondHero) )
                {
                    hero2EP = GameState.Player.Heroes[GameState.Player.SecondHero];
                }
                else
                {
                    List<EntityPersistentData> innList = GameState.Map.GetFixturesByEntityTemplateId("e_building_inn_01");
                    foreach( var inn in innList)
                    {
                        foreach( var resident in inn.Processing.Residents )
                        {
                            if( resident.EntityId == GameState.Player.SecondHero )
                            {
                                hero2EP = resident;
                                break;                                    
                            }
                        }
                    }
                }

                // If the second hero is found nowhere, the token stays in the text.
                if (hero2EP != null)
                    retVal = retVal.Replace("{SecondaryClass}", JB.Loc(hero2EP.EntityTemplateId,"Classes"));
            }
            if (retVal.Contains("{TertiaryClass}"))
            {
                //tertiary class is the class that's left between first, and second
                EntityPersistentData heroEP = GameState.Player.Heroes[GameState.Player.InitialHero];
                // The labels of both heroes' templates together decide which of the three classes
                // is left.
                GameObject entityTemplateHero = ServiceLocator.EntityTemplates.getEntityTemplateByName( heroEP.EntityTemplateId, false );  
                StatisticsComponent heroSC = entityTemplateHero.GetComponent<StatisticsComponent>();

                EntityPersistentData hero2EP = null; 

                if( GameState.Player.Heroes.ContainsKey(GameState.Player.SecondHero) )
                {
                    hero2EP = GameState.Player.Heroes[GameState.Player.SecondHero];
                }
                else
                {
                    List<EntityPersistentData> innList = GameState.Map.GetFixturesByEntityTemplateId("e_building_inn_01");
                    foreach( var inn in innList)
                    {
                        foreach( var resident in inn.Processing.Residents )
                        {
                            if( resident.EntityId == GameState.Player.SecondHero )
                            {
                                hero2EP = resident;
                                break;                                    
                            }
                        }
                    }
                }
                
                // Without a second hero, {TertiaryClass} is left in place.
                if( hero2EP != null )
                {
                    GameObject entityTemplateHero2 = ServiceLocator.EntityTemplates.getEntityTemplateByName( hero2EP.EntityTemplateId, false );  
                    StatisticsComponent hero2SC = entityTemplateHero2.GetComponent<StatisticsComponent>();
                    List<string> labels = new List<string>();
                    labels.AddRange( heroSC.Labels );
                    labels.AddRange( hero2SC.Labels );
                
                    // Replace swaps every occurrence, so only the first missing label takes
                    // effect. Labels {fighter, magician} give rogue, while two magicians give
                    // fighter because the later checks find no token left.
                    if( !labels.Contains("fighter")) 
                    {
                        retVal = retVal.Replace( "{TertiaryClass}", JB.Loc("e_hero_fighter_male","Classes") );
                    }
                    if( !labels.Contains("rogue") ) 
                    {
                        retVal = retVal.Replace( "{TertiaryClass}", JB.Loc("e_hero_rogue_male","Classes") );
                    }
                    if( !labels.Contains("magician") ) 
                    {
                        retVal = retVal.Replace( "{TertiaryClass}", JB.Loc("e_hero_magician_male","Classes") );
                    }
                }
            }

            // Reached only if the earlier SecondaryClass replacement left the token, which happens
            // when the localised class text itself contains it or the second hero was not found.
            if (retVal.Contains("{SecondaryClass}") && GameState.Player.Heroes.ContainsKey(GameState.Player.SecondHero))
            {
                EntityPersistentData heroEP = GameState.Player.Heroes[GameState.Player.SecondHero];
                retVal = retVal.Replace("{SecondaryClass}", heroEP.Stats.CustomName);
            }

            if (retVal.Contains("{PlayerTrainHome}"))
            {
                // Each building token is keyed by the ParseTarget result with "_title" appended,
                // looked up under "Buildings".
                retVal = retVal.Replace( "{PlayerTrainHome}", JB.Loc(Util.ParseTarget("<PLAYERTRAINHOMEET>") + "_title", "Buildings") );
            }    

            if (retVal.Contains("{InitialBuilding}"))
            {
                retVal = retVal.Replace( "{InitialBuilding}", JB.Loc( Util.ParseTarget("<PLAYERHOMELV0>") + "_title", "Buildings") );    
            }

            if (retVal.Contains("{SecondaryBuilding}"))
            {
                retVal = retVal.Replace( "{SecondaryBuilding}", JB.Loc(Util.ParseTarget("<SECONDARYHOMELV0>") + "_title", "Buildings") );
            }

            if (retVal.Contains("{TertiaryBuilding}"))
            {
                retVal = retVal.Replace( "{TertiaryBuilding}", JB.Loc(Util.ParseTarget("<TERTIARYHOMELV0>") + "_title", "Buildings") );
            }

            // Any remaining brace token is passed whole, braces included, to ParseHero. It is
            // replaced by that hero's CustomName, or left unchanged when no hero matches. \S+ is
            // greedy and also matches braces, so "{a}{b}" with no space between is one match.
            retVal = Regex.Replace(retVal, @"{\S+}", match => {
                string target = match.ToString();

                EntityPersistentData heroEP = GameState.Player.ParseHero(target);

                return heroEP == null ? target : heroEP.Stats.CustomName;
                }
            );
             
        }

        return retVal;
    }

    public static bool StartsWithVowel(this string str)
    {
        // Only the ASCII vowels a, e, i, o and u in either case count; "y", accented letters, null
        // and "" give false.
        if (!string.IsNullOrEmpty(str) && str.Length > 0)
        {
            if (str[0] == 'A' || str[0] == 'a' || 
                str[0] == 'E' || str[0] == 'e' || 
                str[0] == 'I' || str[0] == 'i' || 
                str[0] == 'O' || str[0] == 'o' || 
                str[0] == 'U' || str[0] == 'u')
                return true;
        }

        return false;
    }

    /// <summary>
    /// The first letter upper-cased: "fighter" gives "Fighter".
    /// </summary>
    public static string Capitalize(this string str)
    {
        // Null and "" come back unchanged, and ToUpperInvariant keeps the result independent of
        // the current culture.
        return string.IsNullOrEmpty(str) ? str : char.ToUpperInvariant(str[0]) + str.Substring(1);
    }

    /// <summary>
    /// string.Format with this string as the pattern: "{0}/{1}".format("3", "5") gives "3/5".
    /// </summary>
    public static string format(this string pattern, string arg0, string arg1, string arg2 = null)
    {
        // string.Format prints a null argument as empty text, so an unused or null arg2 is
        // harmless. A pattern naming {3} or higher throws FormatException.
        return string.Format(pattern, arg0, arg1, arg2);
    }

    static MatchEvaluator wc;


}
