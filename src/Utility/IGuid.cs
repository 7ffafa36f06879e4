/*
 * Supplies the Id that GuidRef compares to detect a reused object.
 */
using System;

namespace Utility
{
    public interface IGuid
    {
        Guid Id { get; }
    }
}
