/*
 * Holds the native plan element handle for view models and sets it to IntPtr.Zero in Remove, after
 * the base removal has run.
 */
using System;

namespace Zenderia
{
    public abstract class NativeViewModel : ViewModelBase
    {
		public NativeViewModel(IntPtr nativeReference)
        {
            this.nativeReference = nativeReference;
        }

        public IntPtr nativeReference { get; protected set; }

		public override void Remove()
		{
			base.Remove();

            nativeReference = IntPtr.Zero;
		}
    }
}
