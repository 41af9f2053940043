/*
 * Describes entities keyed by a Guid ID with an archive flag.
 */
using System;

namespace Common.EF.Repositories
{
    public interface IEntity
    {
        Guid ID { get; }
        bool IsArchived { get; }
    }
}
