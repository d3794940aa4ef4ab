using Jalronor.Sdk.Domain;
using BriroTor.Domain.Topics;

namespace BriroTor.Application.Topics
{
    /// <summary>
    /// Where a copy stands: which partition is being copied and how the finished ones
    /// came out.
    /// </summary>
    /// <remarks>
    /// <see cref="IsDone"/> marks the end of the iteration; <see cref="Result"/> is how
    /// the iteration went.
    /// </remarks>
    public sealed record CopyProgress
    {
        /// <summary>
        /// Only the factories build progress, giving three states. Copying has Current set and is
        /// not done. Done has no Current and IsDone true. Refused has no Current, IsDone true and
        /// a failed Result, so a failure also ends the iteration.
        /// </summary>
        private CopyProgress(
            IReadOnlyList<PartitionCopy> partitions,
            int? current,
            bool isDone,
            Result result)
        {
            Partitions = partitions;
            Current = current;
            IsDone = isDone;
            Result = result;
        }

        /// <summary>Gets the outcome of the partitions copied so far, in order.</summary>
        public IReadOnlyList<PartitionCopy> Partitions { get; }

        /// <summary>Gets the partition being copied now, or <see langword="null"/> once the iteration ended.</summary>
        public int? Current { get; }

        /// <summary>Gets a value indicating whether the iteration ended.</summary>
        public bool IsDone { get; }

        /// <summary>Gets how the iteration went.</summary>
        public Result Result { get; }

        /// <summary>Copy of a partition has started.</summary>
        /// <param name="current">The partition.</param>
        /// <param name="partitions">The partitions already done.</param>
        /// <returns>The in-flight progress.</returns>
        public static CopyProgress Copying(int current, IReadOnlyList<PartitionCopy> partitions)
        {
            ArgumentNullException.ThrowIfNull(partitions);
            return new CopyProgress(partitions, current, false, Result.Success());
        }

        /// <summary>Every partition done.</summary>
        /// <param name="partitions">The outcome of each.</param>
        /// <returns>The finished progress.</returns>
        public static CopyProgress Done(IReadOnlyList<PartitionCopy> partitions)
        {
            ArgumentNullException.ThrowIfNull(partitions);
            return new CopyProgress(partitions, current: null, isDone: true, Result.Success());
        }

        /// <summary>The copy failed.</summary>
        /// <param name="error">Why.</param>
        /// <param name="partitions">The partitions finished before the failure.</param>
        /// <returns>The failed progress.</returns>
        public static CopyProgress Refused(Error error, IReadOnlyList<PartitionCopy>? partitions = null)
        {
            // Missing partitions become an empty list, so Partitions is never null, even for a
            // failure before any partition finished.
            return new CopyProgress(partitions ?? [], current: null, isDone: true, Result.Failure(error));
        }
    }
}
