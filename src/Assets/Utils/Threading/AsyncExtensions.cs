/*
 * Adapters over Async. They wrap a plain function as a one-step iterator so it runs as an
 * operation, create and start operations in one call, and let a MonoBehaviour coroutine wait for
 * completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tornevio.Threading
{
    public static class AsyncExtensions
    {
        static IEnumerator AnonymousSequence<R>(Func<R> f)
        {
            // The single yielded value becomes the result through Async's last-result rule. A null
            // return leaves the result null, and an exception from f is stored as the result.
            yield return f();
        }

        static Func<IEnumerator> AnonymousSequenceFactory<R>(Func<R> f)
        {
            return () => AnonymousSequence(f);
        }

        static Func<P, IEnumerator> AnonymousSequenceFactory<P, R>(Func<P, R> f)
        {
            // Captures param, so f receives it when the worker steps the iterator.
            return param => AnonymousSequence(() => f(param));
        }

        public static IAsyncOp<R> CreateFunc<R>(this Async async, Func<R> f)
        {
            return async.Create<R>(AnonymousSequenceFactory(f));
        }

        public static IAsyncOp<P, R> CreateFunc<P, R>(this Async async, Func<P, R> f)
        {
            return async.Create<P, R>(AnonymousSequenceFactory(f));
        }

        public static Coroutine Wait<R>(this IAsyncOpBase<R> asyncOp, MonoBehaviour host)
        {
            // Waits on IsDone through the host's WaitPredicate without reading Result, so a stored
            // exception surfaces only when Result is read.
            return host.WaitPredicate(() => asyncOp.IsDone);
        }

        /// <summary>
        /// Created and started in one call. The operation comes back as the base type, so Run
        /// cannot be called on it again through this reference.
        /// </summary>
        public static IAsyncOpBase<R> Run<R>(this Async async, Func<IEnumerator> f)
        {
            var op = async.Create<R>(f);
            op.Run();

            return op;
        }

        public static IAsyncOpBase<R> RunFunc<R>(this Async async, Func<R> f)
        {
            var op = async.CreateFunc(f);
            op.Run();

            return op;
        }

        /// <summary>
        /// Reading Result rethrows a stored exception and throws if the operation has not finished
        /// yet.
        /// </summary>
        public static void VoidResult(this IAsyncOpBase<VoidType> asyncOp)
        {
            // this is dummy - to disable warning on void result.
            var _ = asyncOp.Result;
        }
    }

    // this exception shouldn't be serialized
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once RedundantNameQualifier
    public class OperationCancelledException : Exception
    {
        public OperationCancelledException(string message) : base(message)
        {
        }
    }
}
