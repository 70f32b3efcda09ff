/*
 * Static coroutines exchange scores, stats, rankings and replays with one servlet URL through
 * Unity's WWW class. PostScore serializes the replay as the raw request body and puts the score
 * data, player settings and a SHA-1 signature into the request header table. The three GET
 * coroutines build query strings, poll until done, and give up only if no progress has appeared
 * after the timeout. Every request ends by calling an optional callback with the result and error,
 * or with null and "timeout".
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

public class ServerConnection : MonoBehaviour {
	
	/// <summary>
	/// Read by PostScore when it runs and sent with every score post, so they must be set before
	/// the coroutine starts.
	/// </summary>
	public static string userMail = ""; 
	public static bool acceptInfo = true;

	/// <summary>
	/// Seconds without any download progress after which the three polling loops give up.
	/// </summary>
	private static float timeout = 10;
	
	// secret key
	private static string secretKey = "YOUR_SECRET_KEY";
	
	// servlet url 
	public static string servlet = "http://" + "game.example" + "/FlexDetour/score";


    /// <summary>
    /// Callbacks get the result plus an error string; on success WWW reports the error as null,
    /// which TesteCallback relies on.
    /// </summary>
    public delegate void DownloadBinaryCallback(byte[] sResult, string sError);
	public delegate void DownloadTextCallback(string sResult, string sError);

	private void TesteCallback(string res, string err)
	{
		if(err != null)	

			Debug.Log("ERROR: "+err);
		else 

			Debug.Log(res ); 
	}

	/// <summary>
	/// Builds 500 random records, a 70,000-byte body, and posts them through PostScore with a
	/// logging callback.
	/// </summary>
	private void Teste()
	{
		ArrayList aL = new ArrayList();
		
		for(int i=0; i<500; i++)
		{
			ReplayObject obj = new ReplayObject();
			obj.Assign( new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Quaternion(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Quaternion(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Quaternion(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Quaternion(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value),
			            new Quaternion(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) );
			aL.Add( obj );
		}
	 	
		StartCoroutine(PostScore("testento", 50f, aL.ToArray( typeof(ReplayObject) ) as ReplayObject[], 0.1f, true, null));
	}
	
	// remember to use StartCoroutine when calling this function! 
	public static IEnumerator PostScore(string name, float score, ReplayObject[] replay, float replayInterval, bool dir, DownloadTextCallback fn)
    {
        // The body is the 140-bytes-per-record block stream from ReplaySerializer.
        byte[] sReplay = ReplaySerializer.ReplayObjectArrayToByteArray( replay );
        
        // Invariant culture keeps '.' as the decimal separator, e.g. 50.5 gives "50.5" on any
        // device locale, so the signed text does not vary by locale.
        string sScore = score.ToString( CultureInfo.InvariantCulture );

        string sReplayInterval = replayInterval.ToString( CultureInfo.InvariantCulture );
        
        // The bool concatenates as "True" or "False"; the body, email and acceptInfo are not part
        // of the signed text.
        string signature = SHA1Sum( name + sScore + sReplayInterval + dir + secretKey );
        
        Hashtable hash = new Hashtable();

        // Every entry in this table is sent as a request header, including the signature under
        // "manjento".
        hash["AddScore"] = "AddScore";
        
        hash["name"] = name;
        hash["score"] = sScore;
        hash["replayInterval"] = sReplayInterval;
        hash["direction"] = dir;
        hash["manjento"] = signature;
		hash["email"] = userMail;
		hash["acceptInfo"] = acceptInfo;
        
        hash["Content-Type"] = "application/octet-stream";
        
        /*
         * Monta e envia a requisição
         */
        WWW www = new WWW(servlet, sReplay, hash);
        
        // Waits for the request to finish; this coroutine has no timeout of its own.
        yield return www;
        
        if(fn != null)
            fn(www.data, www.error);
        
    }
    
    public static IEnumerator GetStats(string name, bool dir, DownloadTextCallback fn)
    {
        // The name is URL-escaped and the bool is sent as "True" or "False".
        WWW www = new WWW( ServerConnection.servlet + "?GetStats=&name=" + WWW.EscapeURL( name ) + "&direction=" + dir );
        
        float elapsed = 0.0f;
        
        // Stops polling once done, or once more than timeout seconds have passed with progress
        // still at zero. For example, after 10.02 s with no progress it exits; once any progress
        // appears it waits for completion regardless of time. Time.deltaTime is scaled game time.
        while(!www.isDone && !(elapsed > timeout && www.progress <= 0f))
        {
            yield return 0;
            elapsed += Time.deltaTime;
        } 	

        // Still not done means the loop quit on the timeout rule, so the caller gets "timeout" and
        // the coroutine ends.
        if(!www.isDone)
        {
            if(fn != null)
                fn(null, "timeout");
            yield break;
        }
        yield return www;

        if(fn != null)
            fn(www.data, www.error);
    }

    public static IEnumerator GetReplay(string name, bool dir, DownloadBinaryCallback fn)
    {
        WWW www = new WWW( ServerConnection.servlet + "?GetReplay=&name=" + WWW.EscapeURL( name ) + "&direction=" + dir );
        
        float elapsed = 0.0f;
        
        while(!www.isDone && !(elapsed > timeout && www.progress <= 0f))
        {
            yield return 0;
            elapsed += Time.deltaTime;
        }
                                                                                      
        if(!www.isDone)
        {
            if(fn != null)
                fn(null, "timeout");
            yield break;
        }
        // Returns raw bytes instead of text, so binary replay data is not decoded as a string.
        if(fn != null)
            fn(www.bytes, www.error);
    }

    public static IEnumerator GetRank(bool dir, DownloadTextCallback fn)
    {
        // Same query and polling pattern as GetStats, but with no name parameter.
        WWW www = new WWW( ServerConnection.servlet + "?GetRank=&direction=" + dir );
        
        float elapsed = 0.0f;
        
        while(!www.isDone && !(elapsed > timeout && www.progress <= 0f))
        {
            yield return 0;
            elapsed += Time.deltaTime;
        } 	

        if(!www.isDone)
        {
            if(fn != null)
                fn(null, "timeout");
            yield break;
        }
        yield return www;
        
        if(fn != null)
            fn(www.data, www.error);
    }
    

    
    /// <summary>
    /// Hashes the UTF-8 bytes; SHA-1 gives 20 bytes, which become 40 uppercase hex digits once the
    /// dashes are removed. These are uppercase, unlike the lowercase output of
    /// ByteArrayToHexString. The string is already 40 characters, so the padding leaves it
    /// unchanged.
    /// </summary>
    public static string SHA1Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();

        byte[] bytes = ue.GetBytes(strToEncrypt);
        
        SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

        byte[] hashBytes = sha1.ComputeHash(bytes);
        
        // Convert the hash bytes to a string (base 16)
        string hashString = BitConverter.ToString(hashBytes).Replace("-", String.Empty);
        
        return hashString.PadLeft(40, '0');
    }
	
}
