using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Sends queued transactions to the server one at a time, in order, each after the previous
/// reply, from a coroutine on ServiceLocator.CoroutineEngine.
/// </summary>
public class TransactionQueue
{
	public const float TIMEOUT_SECONDS = 30f;

	private static TransactionQueue m_Instance;

	public static TransactionQueue Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new TransactionQueue();
			}
			return m_Instance;
		}
	}

	private Queue<BaseTransaction> m_Pending = new Queue<BaseTransaction>();
	// The engine whose coroutine sends; a restart brings a new engine and the old coroutine is gone.
	private MonoBehaviour m_Runner;

	public void Add(BaseTransaction transaction)
	{
		m_Pending.Enqueue(transaction);
		if (m_Runner == null || m_Runner != ServiceLocator.CoroutineEngine)
		{
			m_Runner = ServiceLocator.CoroutineEngine;
			m_Runner.StartCoroutine(this.Send(m_Runner));
		}
	}

	private IEnumerator Send(MonoBehaviour runner)
	{
		while (m_Pending.Count > 0)
		{
			BaseTransaction transaction = m_Pending.Dequeue();
			JSONHTTPRequest request = new JSONHTTPRequest(GameConstants.BASE_SERVER_URL + "transaction");
			request.IsPost = true;
			request.Timeout = TIMEOUT_SECONDS;
			request.Bytes = new ByteArray { Bytes = Encoding.UTF8.GetBytes(transaction.ToJSON()) };
			bool done = false;
			request.OnSuccess += (HTTPRequest r) => { done = true; };
			request.OnError += (HTTPRequest r) => { done = true; };
			request.Perform();
			while (!done)
			{
				yield return null;
			}
			try
			{
				transaction.HandleReply(request.JSONData, request.Error);
			}
			catch (System.Exception ex)
			{
				GameLog.exception(ex);
			}
		}
		if (m_Runner == runner)
		{
			m_Runner = null;
		}
	}
}
