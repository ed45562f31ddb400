/*
 * Holds the lite-mode flag that the bootstrapper sets during registration.
 */
namespace TrainMemory.Core.Models
{
    public class AppSettings
    {
        public bool IsLite { get; set; }
    }
}
