/*
 * Wraps a list of error results; the list stays null until assigned.
 */
using System.Collections.Generic;

namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4ErrorResponse
    {
        public List<Shift4ErrorResult> result { get; set; }
    }
}
