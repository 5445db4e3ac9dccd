/*
 * A disposable struct whose Dispose only sets a flag once; each copy of the struct keeps its own
 * flag.
 */
using System;

namespace FenraLia.RTLSDRUtils;

public struct Sweep : IDisposable
{
    private bool _disposed;
    public int _idxWhichSubscan;

    public Sweep() => _disposed = false;

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
        }
    }
}
