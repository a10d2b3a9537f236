/*
 * Wraps settings JSON as text in a single Json property.
 */
namespace SmartAPI.Universal.SelfHost.Models
{
    public class SaveProfileRequest
    {
        public string Json { get; set; }
    }
}
