/*
 * Runs a subclass's Elapsed on a thread-pool timer at a fixed interval, first firing either at
 * once or after one interval. A tick that arrives while the previous run is still going is
 * skipped. Exceptions from Elapsed are logged and swallowed, so the timer keeps ticking.
 */
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
	public abstract class BaseWorker : IDisposable
	{
		private readonly string _name;
		private readonly TimeSpan _interval;
		private readonly bool _runOnStart;
		private readonly Timer _timer;
		private int _running;

		protected BaseWorker(string name, TimeSpan interval, bool runOnStart, ILogger logger)
		{
			_name = name;
			_interval = interval;
			_runOnStart = runOnStart;
			Logger = logger;
			// The one-argument Timer constructor leaves the timer stopped, so nothing runs until
			// Start sets its due time and period.
			_timer = new Timer(_ => Run());
		}

		protected ILogger Logger { get; }

		public abstract void Elapsed();

		public void Start()
		{
			_timer.Change(_runOnStart ? TimeSpan.Zero : _interval, _interval);
			Logger.Information("[{WorkerName}] Started, interval {Interval}", _name, _interval);
		}

		private void Run()
		{
			// Exchange sets the flag and returns its old value, so only one thread gets in; an
			// overlapping tick sees 1 and returns.
			if (Interlocked.Exchange(ref _running, 1) == 1)
				return;
			try
			{
				Elapsed();
			}
			catch (Exception e)
			{
				Logger.Error(e, "[{WorkerName}] Run failed: {ErrorMessage}", _name, e.Message);
			}
			finally
			{
				_running = 0;
			}
		}

		public void Dispose()
		{
			_timer.Dispose();
		}
	}
}
