/*
 * Declares async operations with name, result, completion flag and blocking wait, started by Run
 * with or without a parameter.
 */
namespace Tornevio.Threading {
	public interface IAsyncOpBase<R> {
		string Name { get; set; }
		R Result { get; }
		bool IsDone { get; }
		void Wait();
	}

	public interface IAsyncOp<R> : IAsyncOpBase<R>{
		void Run();
	}

	public interface IAsyncOp<P, R> : IAsyncOpBase<R>{
		void Run( P param );
	}
}
