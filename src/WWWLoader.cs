/*
 * Runs GET and POST requests as coroutines on a component kept alive across scene loads. Each
 * request is polled every 0.1 seconds until it finishes or its wait time runs out, and then the
 * success or error callback runs. The latest request for each URL is kept in a table, so getWWW
 * can return it and dispose can free it along with its asset bundle. Instance holds whichever
 * object last ran _Awake and is null before that.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class WWWLoader : IxleVoMonoBehaviour
{
    private static WWWLoader m_instance = null;
    /// <summary>
    /// Maps each URL to its most recent request. A new request to the same URL overwrites the
    /// earlier entry.
    /// </summary>
    private Dictionary<string, WWW> m_wwwDict = new Dictionary<string, WWW>();

    public WWWLoader():base()
    {
        
    }

    public override void _Awake()
    {
        DontDestroyOnLoad(this);
        m_instance = this;
    }

    public static WWWLoader Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void load(string url, Action<UnityEngine.WWW> onSuccess, Action<string> onError = null, float waitTime = 10)
    {
        StartCoroutine(loadWWWAsset(url, onSuccess, onError, waitTime));
    }

    public WWW getWWW(string url)
    {
        if (m_wwwDict.ContainsKey(url))
        {
            return m_wwwDict[url];
        }
        return null;
    }

    public void post(string url, byte[] data, Action<WWW> onSuccess, Action<string> onError = null, float waitTime = 10, Dictionary<string, string> header = null)
    {
        StartCoroutine(postData(url, data, onSuccess, onError, waitTime, header));
    }

    public void dispose(string url, bool isError=false)
    {
        if (m_wwwDict.ContainsKey(url))
        {
            WWW www = m_wwwDict[url];
            // The bundle is unloaded with false so that assets already taken from it stay loaded.
            // This is skipped for errors and for unfinished requests.
            if (!isError && www != null && www.isDone && www.assetBundle != null)
            {
                m_wwwDict[url].assetBundle.Unload(false);
            }
            if (www != null)
            {
                www.Dispose();
            }
            m_wwwDict.Remove(url);
        }
    }

    private IEnumerator loadWWWAsset(string url, Action<WWW> onSuccess, Action<string> onError, float watitime)
    {
        var www = new WWW(url);
        float durationtime = 0f;
        m_wwwDict[url] = www;
        while (true)
        {
            // Time is counted in ticks rather than by the clock. With a wait time of 10, the loop
            // gives up after roughly 100 ticks of 0.1 seconds.
            durationtime += 0.1f;
            if (www.isDone || durationtime > watitime)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        // A timeout counts only if the request is still unfinished. A request that completes on
        // the last tick is judged by its own result.
        doCallback(url, www, onSuccess, onError, durationtime > watitime && !www.isDone);
    }

    private IEnumerator postData(string url, byte[] data, Action<WWW> onSuccess, Action<string> onError, float watitime = 10, Dictionary<string, string> header = null)
    {
        WWW www = new WWW(url, data, header);
        m_wwwDict[url] = www;
        float durationtime = 0f;
        while (true)
        {
            durationtime += 0.1f;
            if (www.isDone || durationtime > watitime)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        doCallback(url, www, onSuccess, onError, durationtime > watitime && !www.isDone);
    }

    private void doCallback(string url, WWW www, Action<UnityEngine.WWW> onSuccess, Action<string> onError, bool istimeout=false)
    {
        // If the URL was disposed while waiting, no callback fires. Each request answers with its own
        // WWW, and a failed one leaves a later request to the same URL in the table.
        if (m_wwwDict.ContainsKey(url))
        {
            if (www.error != null || istimeout)
            {
                // The error text is read before dispose frees the request. On a timeout it can be
                // null.
                String error = www.error;
                if (m_wwwDict[url] == www)
                {
                    dispose(url, true);
                }
                if (onError != null)
                {
                    onError(error);
                }
            }
            else
            {
                if (onSuccess != null)
                {
                    onSuccess(www);
                }
            }
        }
    }
}
