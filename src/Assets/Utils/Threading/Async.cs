/*
 * Runs iterator-based operations on one background worker thread, stepping each active IEnumerator
 * once per pass. Create builds an operation and Run queues its state into the locked
 * m_newExecutions list, which the worker merges into m_activeExecutions. Only the worker thread
 * touches m_activeExecutions. Inside an iterator, yielding Async.Wait on an unfinished operation
 * suspends the caller until that child finishes, yielding Async.Cancel ends the operation with an
 * OperationCancelledException, and any other non-null value becomes the current result. Callers
 * read Result after IsDone, or block with Wait from another thread, while the worker sleeps on an
 * event whenever nothing is active.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tornevio.Threading.Internal;

namespace Tornevio.Threading
{
    [PersistentSingleton]
    public sealed class Async : Singleton<Async>, IAsyncHost
    {
        # region Internal
        private Thread m_thread;

        /// <summary>
        /// Read and modified only by the worker thread; holds the executions stepped on each pass.
        /// </summary>
        private readonly List<InternalExecutionState> m_activeExecutions = new List<InternalExecutionState>();
        /// <summary>
        /// Hand-off list filled from any thread and always accessed under its own lock.
        /// </summary>
        private readonly List<InternalExecutionState> m_newExecutions = new List<InternalExecutionState>();
        /// <summary>
        /// Pool of wait events for blocking Wait calls, so events are reused rather than created
        /// for every wait.
        /// </summary>
        private readonly Stack<AutoResetEvent> m_syncEvents = new Stack<AutoResetEvent>();
        /// <summary>
        /// Cleared once by Close. The worker checks it at each loop pass and again inside the step
        /// predicate.
        /// </summary>
        private bool m_isActive = true;
        /// <summary>
        /// Auto-reset event that wakes the idle worker; Push and Close set it.
        /// </summary>
        private EventWaitHandle m_threadSync = new AutoResetEvent(false);

        /// <summary>
        /// Called from Push on any thread and from the worker when a child finishes. Queuing an
        /// execution that is already queued only logs a warning, so it is stepped once.
        /// </summary>
        private void ResumeExecution(InternalExecutionState execution)
        {
            if (execution.GetIsDone()) {
                throw new System.InvalidOperationException(Logs.Fmt("Execution ({0}) is finished and can not be restored ", execution.Name));
            }
        
            lock (m_newExecutions) {
                if (!m_newExecutions.Contains(execution)) {
                    m_newExecutions.Add(execution);
                } else {
                    Debug.LogWarning(Logs.Fmt("ResumeExecution: Asyn operation ({0}) running more than once", execution.Name));
                }
            }
        }

        /// <summary>
        /// Outcome of one step. Finish marks the execution done and resumes its parent, Suspend
        /// removes it until a child resumes it, and Continue keeps it in the active list.
        /// </summary>
        enum ExecuteResult
        {
            Finish,
            Suspend,
            Continue
        }

        private ExecuteResult ExecuteState(InternalExecutionState currentState)
        {
            var seq = currentState.Seq;
            // Seq returns null for finished states and builds the iterator on first use, so the
            // first step is also where the init delegate runs.
            if (seq == null || !seq.MoveNext()) {
                return ExecuteResult.Finish;
            }

            var curObj = seq.Current;
            var execRes = ExecuteResult.Continue;

            // A null yield, which is what Async.Continue returns, keeps the execution active
            // without changing its result.
            if (curObj != null) {
                if (curObj is CancelOperation) {
                    throw new OperationCancelledException((curObj as CancelOperation).Message);
                }
                else if (curObj is WaitOperation) {
                    var op = curObj as WaitOperation;
                    var state = op.State;

                    // A child that is already done does not suspend the caller, which simply
                    // continues on the next pass. Otherwise the caller becomes the child's parent,
                    // so the child's completion resumes it.
                    if (!state.GetIsDone()) {
                        state.SetParent(currentState);
                        execRes = ExecuteResult.Suspend;
                    }
                }
                else if(curObj is InternalExecutionState) {
                    throw new System.InvalidOperationException("Async execution yield an AsyncState, but this is illegal ! Use Async.Run instead !");
                }
                else {
                    // Any other yielded value overwrites the stored result, so Result returns the
                    // last non-control value yielded.
                    currentState.SetLastResult(curObj);
                }
            }

            return execRes;
        }

        private void ProcessExecution()
        {
            while(m_isActive) {
                // One pass steps every active execution once. The predicate returns true for
                // Finish and Suspend, which removes those executions from the list.
                m_activeExecutions.RemoveAll(state =>
                    {
                        if (!m_isActive) {
                            return true;
                        }

                        var execRes = ExecuteResult.Finish;
                        // Exceptions from the iterator, including a cancel, are stored as the
                        // result, and Result later rethrows them wrapped in an outer Exception.
                        try {
                            execRes = ExecuteState(state);
                        } catch (Exception ex) {
                            execRes = ExecuteResult.Finish;
                            state.SetLastResult(ex);
                        }

                        if (execRes == ExecuteResult.Finish) {
                            state.SetIsDone();
                            if (state.Parent != null) {
                                // The parent goes through the hand-off list rather than straight
                                // into the active list, because RemoveAll is iterating the active
                                // list at this point.
                                ResumeExecution(state.Parent);
                            }
                        }

                        return execRes != ExecuteResult.Continue;
                    });

                if (m_isActive) {
                    lock (m_newExecutions) {
                        if (m_newExecutions.Count > 0) {
                            // Drops entries that are already active, with a warning, so an
                            // execution never appears twice in the active list.
                            m_newExecutions.RemoveAll(e => {
                                var existsInActive = m_activeExecutions.Contains(e);
                                if (existsInActive) {
                                    Debug.LogWarning(Logs.Fmt("Async execution ({0}) running more than once", e.Name));
                                }
                                return existsInActive;
                            });
                            m_activeExecutions.AddRange(m_newExecutions);
                            m_newExecutions.Clear();
                        }
                    }

                    // The idle worker blocks until Push or Close signals. A signal set while the
                    // worker is busy stays set, so this wait then returns immediately.
                    if (m_activeExecutions.Count == 0) {
                        m_threadSync.WaitOne();
                    }
                }
            }
        }
        #endregion

        #region Init & Close
        protected override void OnAwake()
        {
            m_thread = new Thread(ProcessExecution);
            // A background thread does not keep the process running on its own.
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void OnDestroy()
        {
            Close();
        }
        #endregion

        #region Combile raw states
        /// <summary>
        /// Per-operation state shared by the worker and calling threads. The done flag and the
        /// registered wait event are guarded by a lock on the instance.
        /// </summary>
        private class InternalExecutionState
        {
            public string Name = string.Empty;

            private IAsyncHost m_host;
            private Delegate m_init;
            private object m_initParam;
            private Type m_parameterType;
            private Type m_resultType;
            private IEnumerator m_sequence;
            private InternalExecutionState m_parent;
            private bool m_runIsCalled;
            private AutoResetEvent m_syncWait;
            private bool m_isDone;
            private object m_lastResult;

            public InternalExecutionState(IAsyncHost host, Delegate init, Type parameterType, Type resultType)
            {
                m_host = host;
                m_init = init;
                m_parameterType = parameterType;
                m_resultType = resultType;
            }

            public IEnumerator Seq
            {
                get
                {
                    if (GetIsDone()) return null;
                    // Invokes init with the stored parameter. For parameterless operations that
                    // parameter is VoidType.Value, which the wrapper lambda ignores.
                    if (m_sequence == null) m_sequence = (IEnumerator)m_init.DynamicInvoke(m_initParam);
                    return m_sequence;
                }
            }

            public InternalExecutionState Parent
            {
                get { return m_parent; }
            }

            public void SetParent(InternalExecutionState parent)
            {
                // Only one operation can wait on a given unfinished child. A second waiter
                // triggers this throw inside its own step, so it finishes with this exception as
                // its result.
                if (m_parent != null) {
                    throw new System.InvalidOperationException("Async parent already set !");
                }
                m_parent = parent;
            }

            public void Run(object param)
            {
                // An operation runs at most once; a repeated Run throws.
                if (m_runIsCalled) {
                    throw new System.InvalidOperationException(Logs.Fmt("Run called more than once. Async: ({0})", Name));
                }
                m_runIsCalled = true;

                // A wrong parameter type does not throw here. CheckParam marks the state done with
                // an InvalidCastException as its result, and the following Push reaches
                // ResumeExecution, which throws for a finished execution.
                CheckParam(param);

                m_initParam = param;
                m_host.Push(this);
            }

            public void Wait()
            {
                // The worker would have to finish this operation itself, so blocking the worker
                // here could never return.
                if (Thread.CurrentThread.Equals(m_host.ProcessThread)) {
                    throw new System.InvalidOperationException("Can't using Wait within async execution thread. Use Async.Run instead");
                }

                if (GetIsDone()) return;

                // The done check and the event registration share a lock with SetIsDone.
                // Completion is therefore either seen here or signals the registered event, so the
                // wait cannot miss it.
                lock (this) {
                    if (m_isDone) return;
                    m_syncWait = m_host.GetSyncEvent();
                }
                m_syncWait.WaitOne();
                m_host.ReleaseSyncEvent(m_syncWait);
            }

            private void CheckParam(object param)
            {
                try {
                    // A null parameter passes the check for any parameter type.
                    if (param != null && !m_parameterType.IsAssignableFrom(param.GetType())) {
                        throw new System.InvalidCastException(Logs.Fmt("Parameter: ({0}), but expected: ({1})", param.GetType(), m_parameterType));
                    }
                } catch (Exception ex) {
                    SetIsDone();
                    SetLastResult(ex);
                }
            }

            public bool GetIsDone()
            {
                var isDone = false;
                lock (this) {
                    isDone = m_isDone;
                }
                return isDone;
            }

            public void SetIsDone()
            {
                lock (this) {
                    m_isDone = true;
                    // Wakes a thread blocked in Wait, if one has registered an event.
                    if (m_syncWait != null) m_syncWait.Set();
                }
            }

            public void SetLastResult(object lastResult)
            {
                m_lastResult = lastResult;
            }

            public object GetResult()
            {
                if (!GetIsDone()) {
                    throw new System.InvalidOperationException("Execution isn't finished !");
                }

                // A null result passes for any result type. A stored exception is rethrown as the
                // inner exception of an "Async exception", and a non-null value of the wrong type
                // throws InvalidOperationException.
                if (m_lastResult != null) {
                    if (m_lastResult is Exception) {
                        throw new Exception("Async exception", m_lastResult as Exception);
                    } else if (!m_resultType.IsAssignableFrom(m_lastResult.GetType())) {
                        throw new System.InvalidOperationException(Logs.Fmt("Async operation return: ({0}), but expected: ({1})", m_lastResult.GetType(), m_resultType));
                    }
                }
                return m_lastResult;
            }
        }

        AutoResetEvent IAsyncHost.GetSyncEvent()
        {
            AutoResetEvent ev = null;

            lock (m_syncEvents) {
                // When the pool is empty a new event is created, so the pool grows to match the
                // largest number of simultaneous waits.
                ev = m_syncEvents.Count > 0 ? m_syncEvents.Pop() : new AutoResetEvent(false);
            }

            return ev;
        }

        void IAsyncHost.ReleaseSyncEvent(AutoResetEvent ev)
        {
            if (ev != null) {
                lock (m_syncEvents) {
                    m_syncEvents.Push(ev);
                }
            }
        }

        void IAsyncHost.Push(object execution)
        {
            // Only InternalExecutionState instances are accepted; any other object fails the cast.
            var e = (InternalExecutionState)execution;
            ResumeExecution(e);
            // Wakes the worker in case it is sleeping because no executions are active.
            m_threadSync.Set();
        }

        Thread IAsyncHost.ProcessThread
        {
            get { return m_thread; }
        }
        #endregion

        #region API Create
        /// <summary>
        /// The returned operation does nothing until Run is called.
        /// </summary>
        public IAsyncOp<R> Create<R>(Func<IEnumerator> execution)
        {
            return new AsyncOp<R>(this, execution);
        }

        public IAsyncOp<P, R> Create<P, R>(Func<P, IEnumerator> execution)
        {
            return new AsyncOp<P, R>(this, execution);
        }
        #endregion

        #region Status Operation
        private interface IInternalStateHolder
        {
            InternalExecutionState GetInternalState();
        }

        private class AsyncOpBase<P, R> : IInternalStateHolder, IAsyncOpBase<R>
        {
            protected InternalExecutionState m_state;

            public AsyncOpBase(Async host, Func<P, IEnumerator> init)
            {
                // Records P and R so the parameter and the result can be type-checked at run time.
                m_state = new InternalExecutionState(host, init, typeof(P), typeof(R));
            }
            #region IInternalStateHolder implementation
            InternalExecutionState IInternalStateHolder.GetInternalState()
            {
                return m_state;
            }
            #endregion

            #region IAsyncOp implementation
            public string Name
            {
                get { return m_state.Name; }
                set { m_state.Name = value; }
            }
            #endregion

            #region IAsyncOp implementation
            public R Result
            {
                // Throws until the operation is done and rethrows any stored exception.
                get { return (R)m_state.GetResult(); }
            }

            public bool IsDone
            {
                get { return m_state.GetIsDone(); }
            }

            public void Wait()
            {
                m_state.Wait();
            }
            #endregion
        }

        private class AsyncOp<P, R> : AsyncOpBase<P, R>, IAsyncOp<P, R>
        {
            public AsyncOp(Async host, Func<P, IEnumerator> init)
                : base(host, init)
            {
            }

            public void Run(P param)
            {
                m_state.Run(param);
            }
        }

        private class AsyncOp<R> : AsyncOpBase<VoidType, R>, IAsyncOp<R>
        {
            /// <summary>
            /// The base lambda ignores its VoidType argument and calls the parameterless factory.
            /// </summary>
            public AsyncOp(Async host, Func<IEnumerator> init)
                : base(host, _ => init.Invoke())
            {
            }

            public void Run()
            {
                m_state.Run(VoidType.Value);
            }
        }
        #endregion

        #region Control operation
        private class CancelOperation
        {
            private string m_message;

            public CancelOperation(string message)
            {
                m_message = message;
            }

            public string Message { get { return m_message; } }
        }

        private class WaitOperation
        {
            private InternalExecutionState m_state;
            private object m_param;

            public WaitOperation(InternalExecutionState state)
            {
                m_state = state;
            }

            public InternalExecutionState State { get { return m_state; } }
        }

        /// <summary>
        /// Yielding this null keeps the operation running without touching its result.
        /// </summary>
        public static object Continue
        {
            get { return null; }
        }

        /// <summary>
        /// Yielding the returned object ends the operation with an OperationCancelledException as
        /// its result.
        /// </summary>
        public static object Cancel(string msg)
        {
            return new CancelOperation(msg);
        }

        public static object Wait<R>(IAsyncOpBase<R> state)
        {
            // Only operations made by Create implement the holder interface; for any other
            // IAsyncOpBase the as-cast yields null.
            var holder = state as IInternalStateHolder;
            return new WaitOperation(holder.GetInternalState());
        }
        #endregion 
        /// <summary>
        /// Stops the loop once: it clears the flag, wakes a sleeping worker, then blocks the caller
        /// until the thread exits. Executions still active are dropped without being marked done.
        /// </summary>
        private void Close()
        {
            if (m_isActive) {
                m_isActive = false;
                m_threadSync.Set();
                m_thread.Join();
            }
        }
    }
}
