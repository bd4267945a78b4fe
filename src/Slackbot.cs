/*
 * Builds a JSON payload with a message and an "App Info" attachment of user and device details,
 * then posts it to one of two Slack webhook URLs. The feedback flag picks the URL. Nothing is sent
 * when the device reports no network reachability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Slackbot : MonoBehaviour
{
	public static void Send(string message, bool isFeedback)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;

		JSONObject jsonObject = new JSONObject();

		jsonObject.AddField("text", message);

		JSONObject attachments = new JSONObject(JSONObject.Type.ARRAY);

		JSONObject attachmentApp = new JSONObject();
		attachmentApp.AddField("title", "App Info");
		attachmentApp.AddField("text", _GetAppDetails());

		attachments.Add(attachmentApp);

		jsonObject.AddField("attachments", attachments);
		Debug.Log(jsonObject);

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Authorization", "Bearer <SLACK_TOKEN>");

		// Constructing the WWW starts the POST. The object is not kept, so no response is read.
		new WWW(isFeedback ? "https://hooks.slack.com/services/<FEEDBACK_WEBHOOK_PATH>" :
			"https://hooks.slack.com/services/<REPORT_WEBHOOK_PATH>", System.Text.Encoding.UTF8.GetBytes(jsonObject.ToString()), headers);
	}

	private static string _GetAppDetails()
	{
		string output = "";

		// Reads the nickname from LocalStore.instance, so that instance must exist before Send is
		// called; each field but the last ends in a newline so they show one per line.
		output += "user_name : " + LocalStore.instance.nickname + "\n";
		output += "version : " + Application.version + "\n";
		output += "device_model : " + SystemInfo.deviceModel + "\n";
		output += "os : " + SystemInfo.operatingSystem + "\n";
		output += "platform : " + Application.platform + "\n";
		output += "sdk_ver : " + Application.unityVersion;

		return output;
	}
}
