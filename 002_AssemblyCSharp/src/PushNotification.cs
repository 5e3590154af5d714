/*
 * Component that keeps its GameObject alive across scene loads and offers a certificate check for
 * SSL connections.
 */
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using JsonFx.Json;




using System.Security.Cryptography.X509Certificates;

using AssemblyCSharp;

using System.Net.Security;

public class PushNotification : MonoBehaviour
{
	bool m_TokenReceived;	

	
    /// <summary>
    /// Accepts a server certificate only when the SSL policy reports no errors.
    /// </summary>
    public static bool Validator (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }

    void Start ()
    {
        DontDestroyOnLoad (this.gameObject);

    }
	
		
	public void StoreDeviceId(string deviceId, string deviceToken)
	{
		
	}
}
