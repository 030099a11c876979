/*
 * Entry contract with settable factories for normal and debug service managers, started with
 * command-line arguments.
 */
using System;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

public interface IProgram
{
    Func<IServiceManager> CreateServiceManagerDelegate { get; set; }
    Func<IServiceManager> CreateDebugServiceManagerDelegate { get; set; }
    void StartServiceManager(string[] args);
}
