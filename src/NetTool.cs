using UnityEngine;
using System.Collections;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

public class NetTool : MonoBehaviour
{
    public string IP { get; private set; }
    public string MAC { get; private set; }
    WWW _dyndnsWww;

    void Start()
    {
        MAC = GetMacAddress();
        // IP stays null until the coroutine or a fallback sets it, so readers right after Start
        // may see null.
        GetIP();
    }

    void GetIP()
    {
        _dyndnsWww = new WWW("http://checkip.dyndns.org");
        if (_dyndnsWww == null)
        {
            IP = AlternateGetIP();
        }

        StartCoroutine(GetIPFromDynDNS());
    }

    public IEnumerator GetIPFromDynDNS()
    {
        // Suspends the coroutine until the request finishes, whether it succeeds or fails, so
        // error and text are final below.
        yield return _dyndnsWww;
        if (_dyndnsWww.error != null)
        {
            Debug.LogWarning("GetIPFromDynDNS WWW error - trying AlternateGetIP");
            IP = AlternateGetIP();
        }
        else
        {
            string recivedText = _dyndnsWww.text;
            Regex ipRegex = new Regex("\\b\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\.\\d{1,3}\\b");
            MatchCollection result = ipRegex.Matches(recivedText);
            if (result.Count > 0 && result[0] != null && result[0].Length > 0)
            {
                IP = result[0].ToString();   //sets IP to recived value
            }
            else
            {
                Debug.LogWarning("GetIPFromDynDNS IP does not exist - trying AlternateGetIP");
                IP = AlternateGetIP();
            }

        }
    }

    // Resolves the local host name and returns the first address in its DNS entry.
    // This is usually a local address rather than the public one.
    private string AlternateGetIP()
    {
        string strHostName = Dns.GetHostName();
        try //retrives local machine IP address
        {
            System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(strHostName); //returns IP from name
            // An empty address list throws here and falls through to the proxy address.
            return hostEntry.AddressList[0].ToString();
        }
        catch (Exception e)
        {
            Debug.LogWarning("AlternateGetIP error: " + e.Message);
            return Alternate2GetIP();
        }
    }

    // Alternate get IP method that uses Unitys Net.proxyIp
    private string Alternate2GetIP()
    {
        return UnityEngine.Network.proxyIP;
    }

    // Returns the physical (MAC) address of the first network adapter that reports one,
    // formatted as dash-separated hex octets.
    // <returns>The MAC address as string.</returns>
    public string GetMacAddress()
    {
        string MACaddresses = string.Empty;
        //GetAllNetworkInterfaces: Returns an object that describes the network adapters for this local computer.
        NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

        foreach (NetworkInterface adapter in adapters)
        {
            // GetPhysicalAddress: Returns the MAC adddress of the adapter.
            PhysicalAddress pha = adapter.GetPhysicalAddress();
            byte[] addressBytes = pha.GetAddressBytes();

            string returnAddress = null;
            // Iterate over the address bytes in the address array
            for (int i = 0; i < addressBytes.Length; i++)
            {
                // "X2" writes each byte as two uppercase hex digits, e.g. bytes 0A,1B give
                // "0A-1B".
                returnAddress = returnAddress + string.Format("{0}", addressBytes[i].ToString("X2"));

                // We want to place a dash between octets, but should not have a trailing one.
                if (i != (addressBytes.Length - 1))
                {
                    returnAddress = returnAddress + "-";
                }
            }
            // An adapter with no hardware address, such as loopback, leaves returnAddress null,
            // which adds nothing here, so the loop moves on. If no adapter has one, the result is
            // an empty string.
            MACaddresses = MACaddresses + returnAddress;

            // Stop at the first adapter that has an address
            if (MACaddresses.Length > 0)
            {
                break;
            }
        }

        Debug.Log("MAC = " + MACaddresses);
        return MACaddresses;

    }
}
