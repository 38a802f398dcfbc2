using System.Collections;
using UnityEngine;

namespace SoltaVex.Core
{
    /// <summary>
    /// Runs a routine as an engine coroutine, so that code outside any component can start one.
    /// </summary>
    public class Task
    {
        /// <summary>
        /// Hidden component that runs every task; made on first use.
        /// </summary>
        private static TaskRunner _runner;

        public Task(IEnumerator routine, bool autoStart)
        {
            if (autoStart)
            {
                if (_runner == null)
                {
                    _runner = new GameObject("TaskRunner").AddComponent<TaskRunner>();
                }
                _runner.StartCoroutine(routine);
            }
        }

        private class TaskRunner : MonoBehaviour
        {
        }
    }
}
