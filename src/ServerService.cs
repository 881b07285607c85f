using UnityEngine;
using System.Collections;
public class ServerService : MonoBehaviour
{
	IEnumerator Start()
	{
		// Runs once when the component starts; the coroutine suspends until the request finishes,
		// then logs either the body or the error.
		string url = "http://sampleuser.example/test.txt";
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null)
		{
			Processjson (www.text);   // processing the response from server
		}
		else 
		{
			Debug.Log ("ERROR: " + www.error);     // logging any request error
		}
	}
	private void Processjson(string jsonString)   // processing the Json response from server
	{
		Debug.Log (jsonString);
	}
}
