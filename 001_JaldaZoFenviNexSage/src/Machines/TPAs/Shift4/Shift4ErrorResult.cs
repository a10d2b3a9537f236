/*
 * Pairs one error with a server, much as an access token result pairs a credential with one.
 */
namespace JaldaZo.FenviNex.Sage.Machines.TPAs.Shift4
{
    public class Shift4ErrorResult
    {
        public Shift4Error error { get; set; }
        public Shift4Server server { get; set; }
    }
}
