/*
 * Event data carrying two short angle values, one horizontal and one vertical, both fixed at
 * construction.
 */
using System;

namespace ForestFirePreventionGeography
{
    class AngleEventArgs : EventArgs
    {
        public readonly short Horizon;
        public readonly short Vertical;
        public AngleEventArgs(short horizon, short vertical)
        {
            Horizon = horizon;
            Vertical = vertical;
        }
    }
}
