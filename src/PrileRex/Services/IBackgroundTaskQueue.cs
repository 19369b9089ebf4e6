/*
 * Producer-consumer contract: work items are queued as delegates that take a service provider and
 * a cancellation token, and a consumer awaits DequeueAsync to take each one.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace PrileRex.Services
{
    public interface IBackgroundTaskQueue
    {
        void QueueBackgroundWorkItem(
            Func<IServiceProvider, CancellationToken, Task> workItem);

        Task<Func<IServiceProvider, CancellationToken, Task>> DequeueAsync(
            CancellationToken cancellationToken);
    }
}
