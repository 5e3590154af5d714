/*
 * Receives App42 push-notification callbacks and keeps only the latest outcome as text: OnSuccess
 * stores the response string, and OnException stores and logs the exception. getResult returns
 * that text, which is empty until a callback arrives.
 */
using UnityEngine;
using System;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;

namespace AssemblyCSharp
{
	public class PushNotificationResponse:App42CallBack
	{
		string result = string.Empty;
		
		public PushNotificationResponse()
		{
		}
		
		public void OnSuccess(object response)
		{
			
			result = response.ToString();
			if(response is PushNotification)
			{
				PushNotification pn = (PushNotification)response;
			}
		}
		
		public void OnException(Exception e)
		{
			result = e.ToString();
			Debug.Log("Exception : "+e);
		}
		
		public string getResult()
		{
			return result;
		}
	}
}
