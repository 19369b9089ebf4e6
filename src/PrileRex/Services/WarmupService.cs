/*
 * On host start, opens a scope and runs SELECT 1 through the app's DbContext, so the first
 * database connection is made before requests arrive; stopping does nothing.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using PrileRex.Models_db;

namespace PrileRex.Services
{
    public class WarmupService : IHostedService
    {
        private readonly IServiceProvider _serviceProvider;

        public WarmupService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }
        
        public async Task StartAsync(CancellationToken cancellationToken)
        {
            using var scope = _serviceProvider.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<dbcontext>();
            // An exception here, such as from an unreachable database, propagates out of
            // StartAsync.
            await context.Database.ExecuteSqlRawAsync("SELECT 1", cancellationToken); // Warm up DB connection
        }

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

}
