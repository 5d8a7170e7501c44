// Stand-in for the Tenjin attribution service, in its legacy shape (getInstance(key) gives a Tenjin):
// plain, no network. One instance on its own object; it keeps its key and counts and logs each Connect.
using UnityEngine;

public class Tenjin : MonoBehaviour
{
	static Tenjin _instance;

	string _apiKey;
	public int connects;

	public static Tenjin getInstance(string apiKey)
	{
		if (_instance == null)
		{
			_instance = new GameObject("Tenjin").AddComponent<Tenjin>();
		}
		_instance._apiKey = apiKey;
		return _instance;
	}

	public void Connect()
	{
		connects++;
		Debug.Log("Tenjin.Connect " + _apiKey);
	}
}
