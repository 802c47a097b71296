/*
 * Represents a social platform user. It is built from a Hashtable or a JSON string that use the
 * same snake_case keys, and it is written back out by toJSONString. Each factory sets a property
 * only when its key is present. The JSON factory also reads account_id, which the Hashtable
 * factory does not. Picture URLs are built on demand from PlatformUserID.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class SocialNetworkUser
{	
	public int PlatformID {
		get; set;
	}
	public string PlatformUserID {
		get; set;
	}
	public string FirstName {
		get; set;
	}
	public string LastName {
		get; set;
	}
	public string FullName {
		get; set;
	}
	public string ProfileUrl {
		get; set;
	}
	public bool Installed {
		get; set;
	}
	public string Gender {
		get; set;
	}
	public string Locale {
		get; set;
	}
	public double CacheDate {
		get; set;
	} //fb timestamp
	public string AccountId {
		get; set;
	}
	
	public string PicUrlHighRez {
		// With a null PlatformUserID the id segment is simply empty, because string concatenation
		// treats null as an empty string.
		get { return "http://graph.facebook.com/"+PlatformUserID+"/picture?width=200&height=200"; }
	}
	public string PicUrlLowRez {
		get { return "http://graph.facebook.com/"+PlatformUserID+"/picture?width=100&height=100"; }
	}
	
	public SocialNetworkUser ()
	{
		
	}
	
	public static SocialNetworkUser newFromIOSHashTable(Hashtable data)
	{
		SocialNetworkUser out_user = new SocialNetworkUser();

		// The direct (string) casts throw InvalidCastException if a key holds a non-string value,
		// such as a numeric id.
		if(data.ContainsKey("last_name")){ out_user.LastName = (string)data["last_name"]; }
		if(data.ContainsKey("first_name")){ out_user.FirstName = (string)data["first_name"]; }
		if(data.ContainsKey("name")){ out_user.FullName = (string)data["name"]; }
		if(data.ContainsKey("link")){ out_user.ProfileUrl = (string)data["link"]; }
		if(data.ContainsKey("locale")){ out_user.Locale = (string)data["locale"]; }
		if(data.ContainsKey("gender")){ out_user.Gender = (string)data["gender"]; }
		if(data.ContainsKey("id")){ out_user.PlatformUserID = (string)data["id"]; }


		return out_user;
		
	}


	
	public static SocialNetworkUser newFromJSON(string raw)
	{
		// raw must be a JSON object. Otherwise data is null and the first ContainsKey call throws.
		Dictionary<string,object> data = Json.Deserialize(raw) as Dictionary<string,object>;
		SocialNetworkUser out_user = new SocialNetworkUser();
		if(data.ContainsKey("last_name")){ out_user.LastName = (string)data["last_name"]; }
		if(data.ContainsKey("first_name")){ out_user.FirstName = (string)data["first_name"]; }
		if(data.ContainsKey("name")){ out_user.FullName = (string)data["name"]; }
		if(data.ContainsKey("link")){ out_user.ProfileUrl = (string)data["link"]; }
		if(data.ContainsKey("locale")){ out_user.Locale = (string)data["locale"]; }
		if(data.ContainsKey("gender")){ out_user.Gender = (string)data["gender"]; }
		if(data.ContainsKey("id")){ out_user.PlatformUserID = (string)data["id"]; }
		if (data.ContainsKey ("account_id")) {
			out_user.AccountId = (string)data ["account_id"];
		}
		return out_user;
	}
	
	public string toJSONString()
	{
		// Writes every listed field even when it is null, plus platform_id, which neither factory
		// reads back. ProfileUrl, Locale, Installed and CacheDate are not written, so a round trip
		// through newFromJSON drops them.
		Hashtable ht = new Hashtable();
		ht.Add("last_name", LastName);
		ht.Add("first_name", FirstName);
		ht.Add("id", this.PlatformUserID);
		ht.Add("platform_id", this.PlatformID);
		ht.Add("gender", this.Gender );
		ht.Add ("name", FullName);
		ht.Add ("account_id", AccountId);
		return Json.Serialize(ht);
		
	}
	
	public override string ToString()
	{
		string out_str = "[SocialNetwork User "+this.PlatformID+":"+this.PlatformUserID+"] "+this.FullName+" "+this.PicUrlHighRez;
		return out_str;
	}
}
