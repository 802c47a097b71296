/*
 * Fetches HTTP resources and Unity asset bundles on the shared coroutine engine, then reports each
 * outcome through virtual HandleSuccess/HandleError hooks and the OnSuccess/OnError events.
 * Perform chooses the path. Plain GET/POST requests build a WWW and wait in WaitForRequest, with
 * an optional timeout. Bundle requests are grouped by URL in the static WaitQueue, so only the
 * first request for a URL loads it and every request waiting on that URL is notified with the same
 * result. Bundles load either through Unity's versioned cache (WaitForAssetBundle) or through an
 * LZMA-compressed file kept under persistentDataPath (FastWaitForAssetBundle), which falls back to
 * the Unity cache after repeated failures.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Callers set the public fields and properties, subscribe to the events, then call Perform once;
/// subclasses may override HandleSuccess and HandleError, which run before the matching event.
/// </summary>
public class HTTPRequest
{
    public delegate void SuccessHandler (HTTPRequest request);
    public delegate void ErrorHandler (HTTPRequest request);

    public	event SuccessHandler	OnSuccess;
    public	event ErrorHandler	OnError;

    public string ResponseBody { get; set; }
    public byte[] ResponseBytes { get; set; }
    public string Error { get; set; }

    public bool AssetBundleRequest;
    public AssetBundle AssetBundle;
    public int AssetVersion = 1;
    /// <summary>
    /// Seconds allowed for a non-bundle request before it is force-disposed; zero or negative means
    /// no limit.
    /// </summary>
    public float Timeout;
    /// <summary>
    /// Set only on the request that created the WaitQueue entry for its URL, and whose coroutine
    /// does the loading.
    /// </summary>
    public bool ChosenOne;
    /// <summary>
    /// Set by both bundle response handlers before any callback runs.
    /// </summary>
    public bool Done;
    /// <summary>
    /// Records whether Unity's cache already held this URL at AssetVersion before loading began.
    /// </summary>
    public bool Cached;
    /// <summary>
    /// Picks the persistent-file loader, but only when GameConstants.ENABLE_FAST_CACHE is also
    /// true.
    /// </summary>
    public bool Fast;
    public bool IsPrefetch;

    protected bool m_isPost = false;
    /// <summary>
    /// Defaults to true, so URLs get a unique zzcb tick value unless the caller turns it off.
    /// </summary>
    protected bool m_CacheBust = true;
    protected Dictionary< string, string > m_Params = null;
    public WWW m_WWW = null;
    protected WWWForm m_Form;

    /// <summary>
    /// Captured in Perform so that exceptions raised while notifying waiters can be logged with the
    /// caller's stack.
    /// </summary>
    private string StackTrace;

    /// <summary>
    /// Keyed by bundle URL; each list holds every request waiting for that bundle, with the loading
    /// request first. The entry is removed just before the waiters are notified.
    /// </summary>
    public static Dictionary<string, List<HTTPRequest>> WaitQueue = new Dictionary<string, List<HTTPRequest>>();
    public static List<HTTPRequest> OutstandingBundleRequests = new List<HTTPRequest>();

    public bool IsPost {
        get { return m_isPost; }
        set { m_isPost = value; }
    }

    /// <summary>
    /// Created lazily on first read, so enumerating it in Perform never hits null.
    /// </summary>
    public Dictionary< string, string > Parameters {
        get {
            if ( m_Params == null ) {
                m_Params = new Dictionary< string, string >();
            }
            return m_Params;
        }
        set {
            m_Params = value;
        }
    }

    public bool CacheBust {
        get { return m_CacheBust; }
        set { m_CacheBust = value; }
    }

    public string URL { get; set; }

    public ByteArray Bytes { get; set; }

    public HTTPRequest(string url) {
        URL = url;
    }

    /// <summary>
    /// Uses Dictionary.Add, so adding the same name twice throws ArgumentException.
    /// </summary>
    public void addParam(string param, string val) {
        Parameters.Add(param, val);
    }

    public void Perform() {
        StackTrace = Environment.StackTrace;
        if(AssetBundleRequest) {
            // The first request for a URL creates the queue entry and starts the loader; any later
            // request for the same URL only joins the list until that load finishes.
            if(!WaitQueue.ContainsKey(URL)) {
                WaitQueue[URL] = new List<HTTPRequest>();
                ChosenOne = true;
                WaitQueue[URL].Add(this);
                if(Fast && GameConstants.ENABLE_FAST_CACHE) {
                    ServiceLocator.CoroutineEngine.StartCoroutine( FastWaitForAssetBundle(this, URL) );
                } else {
                    ServiceLocator.CoroutineEngine.StartCoroutine( WaitForAssetBundle(this, URL) );
                }
            } else {
                WaitQueue[URL].Add(this);
            }
        } else {
            if( IsPost ) {
                // A raw Bytes body takes precedence, and Parameters are ignored in that case.
                if(Bytes == null) {
                    m_Form = new WWWForm();
                    foreach (KeyValuePair< string, string > curParam in Parameters ) {
                        m_Form.AddField( curParam.Key, curParam.Value );
                    }
                }

                string postURL = URL;
                // The cache-bust value goes in the query string even for POST, using ? or &
                // depending on whether the URL already has a query.
                if( CacheBust ) {
                    if( postURL.Contains("?") == false ) {
                        postURL += "?zzcb=" + DateTime.Now.Ticks;
                    }
                    else {
                        postURL += "&zzcb=" + DateTime.Now.Ticks;
                    }
                }
                if(Bytes != null) {
                    m_WWW = new WWW(postURL, Bytes.Bytes);
                } else {
                    m_WWW = new WWW(postURL, m_Form);
                }
            }
            else {
                string getURL = URL;
                // file: URLs are requested unchanged, with neither parameters nor cache-bust
                // added.
                if(URL.StartsWith("file:") == false) {
                    if( getURL.Contains("?") == false ) {
                        getURL += "?";
                    }
                    else {
                        getURL += "&";
                    }
            
                    // Every pair is escaped and followed by &, so the URL always ends in ? or & at
                    // this point.
                    foreach(KeyValuePair< string, string > curParam in Parameters ) {
                        getURL += WWW.EscapeURL( curParam.Key ) + "=" + WWW.EscapeURL( curParam.Value ) + "&";
                    }
                    if( CacheBust ) {
                        getURL += "zzcb=" + DateTime.Now.Ticks;
                    }
                    else {
                        // Without cache-bust, the trailing separator is trimmed: "a/b" with {x:1}
                        // becomes "a/b?x=1&" and then "a/b?x=1", and with no parameters "a/b?"
                        // becomes "a/b".
                        getURL = getURL.TrimEnd(new char[] { '&', '?' });
                    }
                }
                m_WWW = new WWW( getURL );
            }
            ServiceLocator.CoroutineEngine.StartCoroutine(WaitForRequest(this, m_WWW));
        }
    }

    /// <summary>
    /// Empty hooks for subclasses, called before the OnSuccess/OnError events.
    /// </summary>
    public virtual void HandleSuccess( ) { }
    public virtual void HandleError( ) { }

    /// <summary>
    /// Runs on the request that owns the queue entry; it uses that instance's m_WWW and IsPrefetch
    /// for the whole group.
    /// </summary>
    private IEnumerator WaitForAssetBundle(HTTPRequest request, string URL) {
        // Unity's Caching API has to be ready before version checks or cached loads.
        while (!Caching.ready) {
            yield return null;
        }

        bool cached = Caching.IsVersionCached (URL, request.AssetVersion);
        request.Cached = cached;
        m_WWW = WWW.LoadFromCacheOrDownload (URL, request.AssetVersion);
        yield return m_WWW;

        // Editor-only artificial delay, applied only to bundles that were not already cached.
        if (GameConstants.isEditor && GameConstants.SIMULATE_NETWORK_DELAY && !cached) {
            yield return new WaitForSeconds (UnityEngine.Random.RandomRange (1.2f, 3f));
        }

        // Retries while there is an error or no bundle. retryCount reaches 3 after three reload
        // attempts, and the next failing pass breaks out.
        int retryCount = 0;
        bool success = true;
        while (m_WWW.error != null || m_WWW.assetBundle == null) {
            success = false;
            if(retryCount > 2) {
                break;
            }
            retryCount++;
            GameLog.warn("[HTTP FAIL] EMPTY BUNDLE, ATTEMPTING RELOAD " + URL + m_WWW.error );
            bool suspectCorrupt = false;
            // No error but also no bundle: the copy is treated as corrupt and reloaded with a CRC
            // argument of 1.
            if(m_WWW.error == null) {
                GameLog.warn("[HTTP FAIL] SUSPECT CORRUPT " + URL );
                m_WWW.Dispose();
                suspectCorrupt = true;
                m_WWW = WWW.LoadFromCacheOrDownload (URL, request.AssetVersion, 1);
            } else {
                GameLog.warn("[HTTP FAIL] RETRYING ON ERROR" + URL + ":" + m_WWW.error );
                // For a CRC error, the sixth space-separated word of the message, with dots
                // removed, is parsed as hexadecimal and passed as the CRC for the reload.
                if(m_WWW.error.Contains("CRC")) {
                    string[] parts = m_WWW.error.Split(' ');
                    uint crc2 = 0;
                    crc2 = System.Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);
                    GameLog.warn("NEW CRC2 IS " + crc2);
                    m_WWW.Dispose();
                    m_WWW = WWW.LoadFromCacheOrDownload (URL, request.AssetVersion, crc2);
                } else {
                    m_WWW.Dispose();
                    m_WWW = WWW.LoadFromCacheOrDownload(URL, request.AssetVersion);
                }
            }
            yield return m_WWW;
            GameLog.warn("[HTTP FAIL] RETRYING COMPLETED " + URL ); 

            // If a suspected-corrupt reload then reports a CRC error, one further load is made
            // using the CRC parsed from that message.
            if(m_WWW.error != null) {
                if(suspectCorrupt && m_WWW.error.Contains("CRC")) {
                    GameLog.warn("[HTTP FAIL] CRC CHECK " + URL + m_WWW.error);
                    string[] parts = m_WWW.error.Split(' ');
                    uint crc = 0;
                    crc = System.Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);
                    m_WWW.Dispose();
                    m_WWW = WWW.LoadFromCacheOrDownload (URL, request.AssetVersion, crc);
                    yield return m_WWW;
                } else {
                    GameLog.warn("[HTTP FAIL] RETRY HIT ERROR " + URL + m_WWW.error);
                }
            } else if(m_WWW.assetBundle != null) {
                GameLog.warn("[HTTP FAIL] RETRY SUCCEEDED " + m_WWW.assetBundle ); 
                success = true; 
                break;
            }
        }

        // A prefetch only needs the bundle in Unity's cache, so when every waiter is a prefetch the
        // bundle is unloaded right away, along with any objects loaded from it.
        if(IsPrefetch && (m_WWW.assetBundle != null) && WaitQueue[URL].TrueForAll(w => w.IsPrefetch)) {
            m_WWW.assetBundle.Unload(true);
        }
        try {
            // The entry is removed before callbacks run, so a callback that calls Perform for the
            // same URL starts a fresh load.
            var waiters = WaitQueue[URL];
            WaitQueue.Remove(URL);
            for ( int i=0; i<waiters.Count; i++ ) {
                waiters[i].HandleAssetBundleResponse(m_WWW);
            }
            // Disposed only after every waiter has read the bundle from it.
            m_WWW.Dispose();
        } catch(Exception ex) {
            GameLog.error("HTTP LOAD FAIL:: " + URL + " TRACE: " + ex.StackTrace + " MSG: " + ex.Message);
            GameLog.error("HTTP LOAD FAIL:: " + URL + " bTRACE: " + request.StackTrace);
        }
    }

    /// <summary>
    /// Keeps an LZMA-compressed copy as a decompressed file under persistentDataPath/assets and
    /// opens bundles from that file. Downloads and file reads are retried up to three times.
    /// </summary>
    private IEnumerator FastWaitForAssetBundle(HTTPRequest request, string URL) {
        // The local path mirrors the URL with the GameConstants.ASSET_URL prefix removed.
        string localPath = Application.persistentDataPath + "/assets/" + URL.Replace(GameConstants.ASSET_URL, string.Empty);

        AssetBundle assetBundle = null;
        WWW www = null;

        int retryCount = 0;
        while (assetBundle == null) {
            if(retryCount > 2) {
                GameLog.warn("[FAST CACHE FAIL] Falling back to standard loading after too many retries: " + URL);
                if(www != null) {
                    www.Dispose();
                }
                // The fallback coroutine notifies the queued waiters itself, so this one exits
                // without notifying.
                ServiceLocator.CoroutineEngine.StartCoroutine( WaitForAssetBundle(request, URL) );
                yield break;
            }
            retryCount++;

            // A missing file is downloaded from the same URL with ".bundle" replaced by ".bin",
            // then decompressed.
            if(!File.Exists(localPath)) {
                string ext = ".bin";
                string remotePath = URL.Replace(".bundle", ext);
                www = new WWW(remotePath);
                yield return www;

                if (www.error == null) {
                    byte[] data = null;

                    TimeTracker.StartTime("Exec.DecompressAssetBundle");
                    // With ".bin", Decompress takes the LZMA branch.
                    data = Decompress(www.bytes, ext);
                    TimeTracker.DeltaTime("Exec.DecompressAssetBundle", false);

                    // The size is computed before the write but stored only once the file has been
                    // written.
                    long newSize = GameConstants.FAST_CACHE_SIZE + data.Length;

                    string[] parts = localPath.Split('/');
                    // Removes the last path segment's text to get the directory that
                    // CreateDirectory needs.
                    string dir = localPath.Replace(parts[parts.Length-1], string.Empty);
                    try {
                        TimeTracker.StartTime("Exec.WriteAssetBundle");
                        Directory.CreateDirectory(dir);
                        FileStream file = File.Create(localPath);
                        file.Write(data, 0, data.Length);
                        file.Close();
                        GameConstants.FAST_CACHE_SIZE = newSize;
                        TimeTracker.DeltaTime("Exec.WriteAssetBundle", false);
                    } catch(Exception ex) {
                        GameLog.warn("[FAST CACHE FAIL] Write to disk failed: " + localPath + " " + ex.Message);
                        // A failed write or download counts as one retry and loops back to try the
                        // download again.
                        continue;
                    }
                } else {
                    GameLog.warn("[FAST CACHE FAIL] Download failed: " + remotePath + " " + www.error);
                    continue;
                }
            }

            // A prefetch with only prefetch waiters stops once the file is on disk and never opens
            // it, leaving assetBundle null.
            if(!IsPrefetch || !WaitQueue[URL].TrueForAll(w => w.IsPrefetch)) {
                try {
                    // A file that cannot be opened is deleted, so the next pass downloads it
                    // again.
                    assetBundle = AssetBundle.CreateFromFile(localPath);
                    if(assetBundle == null) {
                        GameLog.warn("[FAST CACHE FAIL] CreateFromFile failed: " + localPath);
                        File.Delete(localPath);
                    }
                } catch(Exception ex) {
                    GameLog.warn("[FAST CACHE FAIL] Cache read failed: " + localPath + " " + ex.Message);
                    assetBundle = null;
                    File.Delete(localPath);
                }
            } else {
                break;
            }
        }
        // Reached with a bundle, or with null when the prefetch-only case broke out of the loop.
        try {
            var waiters = WaitQueue[URL];
            WaitQueue.Remove(URL);
            for ( int i=0; i<waiters.Count; i++ ) {
                waiters[i].FastHandleAssetBundleResponse(assetBundle);
            }
            if(www != null) {
                www.Dispose();
            }
        } catch(Exception ex) {
            GameLog.error("HTTP LOAD FAIL:: " + URL + " TRACE: " + ex.StackTrace + " MSG: " + ex.Message);
            GameLog.error("HTTP LOAD FAIL:: " + URL + " bTRACE: " + request.StackTrace);
        }
    }

    public void FastHandleAssetBundleResponse(AssetBundle assetBundle) {
        Done = true;

        // A prefetch counts as success even without a bundle, since it only needs the file on
        // disk.
        if(assetBundle != null || IsPrefetch) {
            AssetBundle = assetBundle;
            HandleSuccess();
            if(OnSuccess != null) {
                OnSuccess(this);
            }
        } else {
            GameLog.error("NULL BUNDLE " + URL);
            Error = "NULL BUNDLE " + URL;
            HandleError();
            if(OnError != null) {
                OnError(this);
            }
        }
    }

    /// <summary>
    /// ".gz" is read through GZipStream into a growing buffer; ".bin" and ".lzma" go to LZMAtools.
    /// </summary>
    public byte[] Decompress(byte[] data, string ext) {
        if (ext == ".gz") {
            using (System.IO.Compression.GZipStream gZipStream = new System.IO.Compression.GZipStream(new MemoryStream(data), System.IO.Compression.CompressionMode.Decompress)) {
                // Reads in 4096-byte chunks until Read returns 0.
                const int size = 4096;
                byte[] buffer = new byte[size];
                using (MemoryStream memory = new MemoryStream()) {
                    int count = 0;
                    do {
                        count = gZipStream.Read(buffer, 0, size);
                        if (count > 0) {
                            memory.Write(buffer, 0, count);
                        }
                    } while (count > 0);
                    return memory.ToArray();
                }
            }
        } else if (ext == ".bin" || ext == ".lzma") {
            return LZMAtools.DecompressLZMAByteArrayToByteArray(data);
        }
        // Any other extension gives null.
        return null;
    }

    public void HandleAssetBundleResponse(WWW www) {
        Done = true;
        m_WWW = www;
        // A prefetch succeeds when there is no error even if the bundle is null, and it never
        // stores the bundle, which the loader may already have unloaded.
        if (m_WWW.error == null && (m_WWW.assetBundle != null || IsPrefetch )) {
            if(!IsPrefetch) {
                AssetBundle = m_WWW.assetBundle;
            }
            HandleSuccess();
            if(OnSuccess != null) {
                OnSuccess(this);
            }
        } else {
            GameLog.warn("[HTTP FAIL] FAILED TO LOAD " + URL + m_WWW.error);
            // Logs the null bundle separately, because Error holds only the WWW error text, which
            // may be null.
            if(m_WWW.assetBundle == null) {
                GameLog.error("NULL BUNDLE " + URL);
            }
            Error = m_WWW.error;
            HandleError();
            if(OnError != null) {
                OnError(this);
            }
        }
    }

    /// <summary>
    /// Called only from Perform, with request set to this instance, so request.Error and isDisposed
    /// refer to the same object.
    /// </summary>
    private IEnumerator WaitForRequest(HTTPRequest request, WWW www) {
        yield return ServiceLocator.CoroutineEngine.StartCoroutine( CheckTimeout() );

        // isDisposed is set either by the timeout or by an outside call to ForceDispose; both are
        // reported as "Timeout", and the flag is cleared afterwards.
        if(isDisposed)
        {
            request.Error = "Timeout";
            request.HandleError();
            if( request.OnError != null )
            {
                GameLog.warn( "TIMED OUT!!!" ); 
                request.OnError( request );
            }
            isDisposed = false;
        }
        else if ( www.error == null ) {
            request.ResponseBody = www.text;
            request.ResponseBytes = www.bytes;
            request.HandleSuccess( );
            if( request.OnSuccess != null )
            {
                request.OnSuccess( request );
            }
        }
        else {
            GameLog.error( "[HTTP FAIL] " +request.URL + " " + www.error ); 
            request.Error = www.error;
            request.HandleError();
            if( request.OnError != null )
            {
                request.OnError( request );
            }
        }
        www.Dispose();
    }

    protected bool isDisposed = false;
    /// <summary>
    /// Polls once per frame until the WWW finishes or is disposed. The trailing yield adds one more
    /// frame before WaitForRequest continues.
    /// </summary>
    private IEnumerator CheckTimeout()
    {
        float startTime = Time.time;
        while(!isDisposed && !m_WWW.isDone)
        {
            // Example: with Timeout 5, a request started at Time.time 10 is disposed on the first
            // frame at or after 15.
            if( Timeout > 0 && ( Time.time - startTime ) >= Timeout )
            {
                ForceDispose();
                break;
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Guarded by isDisposed, so calling it again does nothing until WaitForRequest clears the
    /// flag.
    /// </summary>
    public void ForceDispose()
    {
        if( false == isDisposed )
        {
            isDisposed = true;
            m_WWW.Dispose();
        }
    }
}
