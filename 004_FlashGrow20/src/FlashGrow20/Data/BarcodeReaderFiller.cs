/*
 * Base filler whose fillBarcodeReader returns null and whose Dispose does nothing.
 */
using System;

namespace FlashGrow20.Data
{
    public class BarcodeReaderFiller<T> : IDisposable
    {
        public virtual BarcodeReader fillBarcodeReader(T origin)
        {
            return null;
        }

        void IDisposable.Dispose()
        {
        }
    }

}
