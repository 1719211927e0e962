/*
 * Defines a control contract for an add-on: callers start, stop or pause it and subscribe to its
 * lifecycle notifications.
 */
using System;

namespace Ralvanex.Products.Fdse.Addon
{
    interface IAddon
    {
        void Start();
        void Stop();
        void Pause();
        event EventHandler Completed;
        event EventHandler Started;
        event EventHandler Stopped;
        event EventHandler Paused;
        event EventHandler Loaded;
    }
}
