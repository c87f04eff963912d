// Stand-in for Unity's MonoBehaviour: message methods found by name (private ones too), Invoke timers and
// coroutines, all run by EngineHost's frame loop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Coroutine
    {
        internal IEnumerator routine;
        internal string methodName;
        internal object waitingFor;
        internal float resumeAt;
        internal int stepFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float time)> invokes = new List<(string, float)>();

        public void Invoke(string methodName, float time) { invokes.Add((methodName, Time.time + time)); }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

        /// <summary>
        /// Starts even when the object is inactive; Unity refuses with an error then.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) { return Run(new Coroutine { routine = routine }); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var routine = (IEnumerator)EngineHost.Send(this, methodName, value == null ? new object[0] : new[] { value });
            return Run(new Coroutine { routine = routine, methodName = methodName });
        }

        public void StopCoroutine(string methodName) { coroutines.RemoveAll(c => c.methodName == methodName); }

        Coroutine Run(Coroutine c)
        {
            coroutines.Add(c);
            EngineHost.Step(this, c);
            return c;
        }
    }
}
