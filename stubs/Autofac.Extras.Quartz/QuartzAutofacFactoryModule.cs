// Stand-in for Autofac.Extras.Quartz: registers a Quartz job factory that creates jobs from the
// Autofac container, one lifetime scope per job run, and a scheduler factory that uses it.

using Quartz;
using Quartz.Impl;
using Quartz.Spi;

namespace Autofac.Extras.Quartz;

public class QuartzAutofacFactoryModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.Register(c => new AutofacJobFactory(c.Resolve<ILifetimeScope>()))
            .As<IJobFactory>()
            .SingleInstance();

        builder.Register(c => new AutofacSchedulerFactory(c.Resolve<IJobFactory>()))
            .As<ISchedulerFactory>()
            .SingleInstance();

        builder.Register(c => c.Resolve<ISchedulerFactory>().GetScheduler().GetAwaiter().GetResult())
            .As<IScheduler>()
            .SingleInstance();
    }
}

/// <summary>
/// Resolves each job type from its own child scope, which is disposed when Quartz hands the job back.
/// </summary>
public class AutofacJobFactory : IJobFactory
{
    private readonly ILifetimeScope _scope;
    private readonly System.Collections.Concurrent.ConcurrentDictionary<IJob, ILifetimeScope> _running = new();

    public AutofacJobFactory(ILifetimeScope scope)
    {
        _scope = scope;
    }

    public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
    {
        var jobScope = _scope.BeginLifetimeScope();
        var job = (IJob)jobScope.Resolve(bundle.JobDetail.JobType);
        _running[job] = jobScope;
        return job;
    }

    public void ReturnJob(IJob job)
    {
        if (_running.TryRemove(job, out var jobScope))
            jobScope.Dispose();
    }
}

public class AutofacSchedulerFactory : StdSchedulerFactory
{
    private readonly IJobFactory _jobFactory;

    public AutofacSchedulerFactory(IJobFactory jobFactory)
    {
        _jobFactory = jobFactory;
    }

    protected override IScheduler Instantiate(global::Quartz.Core.QuartzSchedulerResources rsrcs, global::Quartz.Core.QuartzScheduler qs)
    {
        var scheduler = base.Instantiate(rsrcs, qs);
        scheduler.JobFactory = _jobFactory;
        return scheduler;
    }
}
