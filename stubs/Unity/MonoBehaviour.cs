// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with Invoke and coroutines, and the
// yield instructions the scripts wait on.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// The deadline is fixed on the first check and never reset. A cached WaitForSeconds yielded a
	/// second time is therefore ready at once here, while Unity waits the full time again on each
	/// yield.
	/// </summary>
	public class YieldInstruction
	{
		internal virtual bool Ready { get { return true; } }
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		internal float m_ResumeAt = float.NaN;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }

		internal override bool Ready
		{
			get
			{
				if (float.IsNaN(m_ResumeAt)) m_ResumeAt = Time.time + m_Seconds;
				return Time.time >= m_ResumeAt;
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator m_Routine;
		internal MonoBehaviour m_Owner;
		internal bool m_Done;
		internal object m_Current;

		internal override bool Ready { get { return m_Done; } }

		/// <summary>Runs the routine up to its next yield; false once it has ended.</summary>
		internal bool Step()
		{
			if (!m_Routine.MoveNext())
			{
				m_Done = true;
				return false;
			}
			m_Current = m_Routine.Current;
			return true;
		}

		internal bool CanResume
		{
			get
			{
				if (m_Current == null) return true;
				YieldInstruction y = m_Current as YieldInstruction;
				if (y != null) return y.Ready;
				WWW www = m_Current as WWW;
				if (www != null) return www.isDone;
				return true;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started;

		public void Invoke(string methodName, float time)
		{
			Host.AddInvoke(this, methodName, time);
		}

		public void CancelInvoke(string methodName)
		{
			Host.CancelInvoke(this, methodName);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Routine = routine;
			co.m_Owner = this;
			if (Host.StepCoroutine(co)) Host.s_Coroutines.Add(co);
			return co;
		}

		public void StopAllCoroutines()
		{
			Host.s_Coroutines.RemoveAll(c => c.m_Owner == (object)this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
