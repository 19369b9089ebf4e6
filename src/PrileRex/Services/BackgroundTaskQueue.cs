/*
 * Work items go into an unbounded channel and come back out in FIFO order to a consumer that
 * awaits them; each item later receives a service provider and a cancellation token.
 */
using System.Threading.Channels;

namespace PrileRex.Services
{
    public class BackgroundTaskQueue : IBackgroundTaskQueue
    {
        private readonly Channel<Func<IServiceProvider, CancellationToken, Task>> _queue = Channel.CreateUnbounded<Func<IServiceProvider, CancellationToken, Task>>();
        public void QueueBackgroundWorkItem(Func<IServiceProvider, CancellationToken, Task> workItem)
        {
            if (workItem == null)
                throw new ArgumentNullException(nameof(workItem));

            _queue.Writer.TryWrite(workItem);
        }

        public async Task<Func<IServiceProvider, CancellationToken, Task>> DequeueAsync(CancellationToken cancellationToken)
        {
            // Waits until an item arrives; cancelling the token throws OperationCanceledException
            // instead.
            var item = await _queue.Reader.ReadAsync(cancellationToken);
            return item;
        }
    }
}
