/*
 * A request subtype that differs only by reporting CommissionFacebookRequest; its dictionary
 * constructor loads through the inherited Deserialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommissionFBClientRequest : ClientRequest
{
    public CommissionFBClientRequest()
    { }

    public CommissionFBClientRequest(Dictionary<string, object> data)
    {
        Deserialize(data);
    }

    public override ClientRequestType RequestType
    {
        get
        {
            return ClientRequestType.CommissionFacebookRequest;
        }
    }
}
