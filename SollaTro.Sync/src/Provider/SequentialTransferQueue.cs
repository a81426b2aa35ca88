using System;
using System.Collections.Generic;
using System.Linq;
using SollaTro.Sync.Model;

namespace SollaTro.Sync.Provider
{
    /// <summary>
    /// FIFO queue that keeps at most one transfer in flight. The provider owns
    /// the task lifecycle: enqueue tasks in order, then call Complete from the
    /// finish handler — the next task starts through the supplied callback.
    /// All public methods are thread-safe; the start callback runs without the
    /// internal lock held.
    /// </summary>
    internal sealed class SequentialTransferQueue
    {
        private readonly object _gate = new object();
        private readonly List<TaskInQueue> _items = new List<TaskInQueue>();
        private readonly Action<TaskInQueue> _start;
        /// <summary>
        /// Id of the task handed to the start callback; null means the next Pump may start another
        /// task.
        /// </summary>
        private string _activeId;

        public SequentialTransferQueue(Action<TaskInQueue> start) => _start = start;

        public int Count
        {
            get { lock (_gate) return _items.Count; }
        }

        /// <summary>Adds the task, starting it at once when nothing is active.</summary>
        public (int Count, bool Started) Enqueue(TaskInQueue task)
        {
            // The lock is released before Pump, so another thread may start a different task
            // first; Started is true only when this task is the one that got started.
            lock (_gate) _items.Add(task);
            var startedId = Pump();
            // Count is read again under the lock, so it can differ from the count just after the
            // add if another thread changed the queue.
            return (Count, startedId == task.TransferObject.Id);
        }

        /// <summary>Removes a pending task, or abandons the active one so the next pump continues.</summary>
        public bool Cancel(string id)
        {
            var promote = false;
            lock (_gate)
            {
                // This removes every queued entry with the id, so duplicates of a pending task go
                // too; the return value is true only when the active task was abandoned.
                _items.RemoveAll(x => x.TransferObject.Id == id);
                if (_activeId == id)
                {
                    _activeId = null;
                    promote = true;
                }
            }
            if (promote) Pump();
            return promote;
        }

        /// <summary>Removes the finished active task and returns the remaining count.</summary>
        public int Complete(string id)
        {
            var promote = false;
            int count;
            lock (_gate)
            {
                // A Complete for an id that is not active changes nothing, so a late or repeated
                // finish call cannot remove a pending task or start another one.
                promote = _activeId == id;
                if (promote)
                {
                    _items.RemoveAll(x => x.TransferObject.Id == id);
                    _activeId = null;
                }
                count = _items.Count;
            }
            if (promote) Pump();
            return count;
        }

        public bool TrySwap(int srcIndex, int desIndex)
        {
            lock (_gate)
            {
                var src = _items.FirstOrDefault(x => x.TransferObject.Index == srcIndex);
                var des = _items.FirstOrDefault(x => x.TransferObject.Index == desIndex);
                // Nothing is swapped when either index is missing or both indexes match the same
                // task; the result is true in every case.
                if (src != null && des != null && !ReferenceEquals(src, des))
                {
                    // Swapping indexes is enough: queue order is the minimum index.
                    src.TransferObject.Index = desIndex;
                    des.TransferObject.Index = srcIndex;
                }
            }
            return true;
        }

        /// <summary>Starts the lowest-index pending task when nothing else is active.</summary>
        private string Pump()
        {
            TaskInQueue next;
            lock (_gate)
            {
                // Returns null when a task is already active or the queue is empty, and callers
                // compare this with the id they expect.
                if (_activeId != null || _items.Count == 0) return null;
                var indexNext = _items.Min(x => x.TransferObject.Index);
                // Only the first task with the lowest index is picked, so with duplicate indexes
                // the earliest added one wins.
                next = _items.First(x => x.TransferObject.Index == indexNext);
                _activeId = next.TransferObject.Id;
            }
            // The callback runs outside the lock, so it can call Enqueue, Complete or Cancel again
            // without deadlocking.
            _start(next);
            return next.TransferObject.Id;
        }
    }
}
