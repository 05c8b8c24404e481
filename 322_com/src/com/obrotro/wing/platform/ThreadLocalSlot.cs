/*
 * Each instance allocates its own unnamed thread data slot; getData and setData then act only on
 * the calling thread's value, which is null until set.
 */
using System;
using System.Threading;

namespace com.obrotro.wing.platform {
    
    public sealed class ThreadLocalSlot {

        private LocalDataStoreSlot slot;

        public ThreadLocalSlot() {
            slot = Thread.AllocateDataSlot();
        }

        public object getData() {
            return Thread.GetData(slot);
        }

        public void setData(object data) {
            Thread.SetData(slot, data);
        }
    }
}
