/*
 * Pairs a profile's ID with its name, visible only inside this assembly.
 */
namespace SmartAPI.Universal.SelfHost.Models
{
    internal class ProfileSummary
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }
}
