// Stand-in for the App42 push-notification SDK (com.shephertz.app42.paas.sdk.csharp): the callback interface the game implements.
using System;

namespace com.shephertz.app42.paas.sdk.csharp
{
	/// <summary>Receives the answer of an App42 request.</summary>
	public interface App42CallBack
	{
		void OnSuccess(object response);

		void OnException(Exception e);
	}
}

namespace com.shephertz.app42.paas.sdk.csharp.pushNotification
{
	/// <summary>The SDK's push service; the game only imports this namespace, so no member is written.</summary>
	public class PushNotificationService
	{
	}
}
