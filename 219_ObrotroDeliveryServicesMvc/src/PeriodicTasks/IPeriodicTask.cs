using System;

namespace Obrotro.DeliveryServices.Mvc.PeriodicTasks {

  /// <summary>
  /// An instance of a class which implements this interface and is registered as a singleton, will have it's
  /// methods called in the manner defined by the specification.
  /// </summary>
  public interface IPeriodicTask {

    /// <summary>
    /// If Enabled is true and RunBeforeFirstWait is false, then the task will wait for one Period before
    /// beginning execution, otherwise the task runs before a wait occurs
    /// </summary>
    bool Enabled { get; }

    /// <summary>
    /// Determines how frequently the task is run. If < 0 then the task is not executed, 0 means that the task
    /// will run whenever the process is under no load. If > 0 then this much time is waited between each
    /// execution of the task.
    /// </summary>
    TimeSpan Period { get; }

    /// <summary>
    /// If true and Enabled is true, then the task will begin it's execution before waiting for the Period
    /// before it's first execution, otherwise a wait occurs first. Errors should instead be handled manually
    /// to avoid termination of the task
    /// </summary>
    bool RunBeforeFirstWait { get; }

    /// <summary>
    /// Performs the task, this method is called on regular intervals as specified by the task's
    /// properties. Do not catch unhandleable errors, these will be recorded elsewhere
    /// </summary>
    void PerformTask();
  }
}
