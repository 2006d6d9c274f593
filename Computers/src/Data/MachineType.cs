/*
 * Machine kinds numbered upward from -2, so AlreadySet is zero, the enum's default value.
 */
namespace Computers.Data
{
   public enum MachineType
    {
        CantBeScanned = -2,
        NotDetected,
        AlreadySet,
        Workstation,
        Server,
        DomainControler,
        IsaServer,
        ExchangeServer,
    }
}
