/*
 * Event data for TicketPrinted, with no fields beyond EventArgs.
 */
using System;

namespace JaldaZo.FenviNex.Sage.Machines
{
    public class TicketPrintedEventArgs : EventArgs
    {
    }
}
