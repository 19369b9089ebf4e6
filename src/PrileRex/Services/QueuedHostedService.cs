/*
 * Background consumer for IBackgroundTaskQueue: it waits for each queued work item, runs it in its
 * own DI scope with the host's stopping token, and keeps going after failures until the host
 * stops.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace PrileRex.Services
{
    public class QueuedHostedService : BackgroundService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly IBackgroundTaskQueue _taskQueue;

        public QueuedHostedService(IBackgroundTaskQueue taskQueue, IServiceProvider serviceProvider)
        {
            _taskQueue = taskQueue;
            _serviceProvider = serviceProvider;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Console.WriteLine("QueuedHostedService started.");
            while (!stoppingToken.IsCancellationRequested)
            {
                Func<IServiceProvider, CancellationToken, Task> workItem;
                try
                {
                    workItem = await _taskQueue.DequeueAsync(stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation while waiting means shutdown, so the loop ends instead of
                    // treating it as an error.
                    break; // Exit cleanly when cancelled
                }
                try
                {
                    // A new scope for each item gives it its own scoped services, which are
                    // disposed once the item finishes.
                    using var scope = _serviceProvider.CreateScope();
                    await workItem(scope.ServiceProvider, stoppingToken);
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console, and the loop moves on to the next
                    // item.
                    Console.WriteLine($"Error executing background work item.:{ex.Message}:{ex.InnerException}");
                }
            }
        }
    }
}
