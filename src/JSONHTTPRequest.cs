/*
 * An HTTPRequest that, on success, parses the response body as JSON into JSONData.
 */
using UnityEngine;
using System.Collections.Generic;

public class JSONHTTPRequest : HTTPRequest
{
    public Dictionary<string, object> JSONData { get; private set; }

    public JSONHTTPRequest(string url) :
        base(url)
    { }

    public override void HandleSuccess()
    {
        // The as-cast leaves JSONData null when the parsed top level is not a string-keyed object.
        JSONData = Json.Deserialize(this.ResponseBody) as Dictionary<string, object>;
    }
}
