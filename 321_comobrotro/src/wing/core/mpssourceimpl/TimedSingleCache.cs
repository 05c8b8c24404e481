using System;
using System.Threading;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl {
	/// <summary>
	/// Holds one value per instance that is recreated by a callback once its lifetime has passed.
	/// </summary>
	public class TimedSingleCache<T> where T : class {
		private readonly long lifetime;
		private readonly object lockObject = new object();
		private long expiry;
		private T value;

		/// <summary>
		/// All returned values via Get/GetOrCreate will be held for up to lifetime sick that the origin
		/// doesn't need to be visited very often.
		/// </summary>
		/// <param name="lifetime"></param>
		public TimedSingleCache(TimeSpan lifetime) {
			this.lifetime = lifetime.Ticks;
			value = null;
			// The expiry starts one day in the past, so the first GetOrCreate always calls the
			// creator.
			expiry = Now() - TimeExtensions.Days(1).Ticks;
		}

		/// <summary>
		/// Simply return the value we have.
		/// </summary>
		/// <returns></returns>
		public T Get() {
			return value;
		}

		/// <summary>
		/// If the value's expiry has passed, use the callback to generate a new one. 
		/// </summary>
		/// <param name="creator"></param>
		/// <returns></returns>
		public T GetOrCreate(Func<T> creator) {
			long now = Now();

			// Checking both outside and inside the lock means only one thread runs the creator,
			// and threads that were waiting reuse its result. Get() reads without the lock and can
			// return null before the first creation.
			if (now > expiry) {
				lock (lockObject) {
					if (now > expiry) {
						T newValue = creator();
						// The lifetime is counted from after the creator finishes, so a slow
						// creator does not shorten how long the new value lasts.
						long newExpiry = Now() + lifetime;
						// The value is published before the expiry. A reader that sees the new
						// expiry therefore also sees the new value.
						Interlocked.Exchange(ref value, newValue);
						Interlocked.Exchange(ref expiry, newExpiry);
					}
				}
			}
			return value;
		}

		private long Now() {
			return SystemTime.Now.Ticks;
		}
	}
}
