// Stand-in for the interfaces of the business-object server's type libraries that the COM
// declarations of 002 derive from (ACCOUNTABILITYCLASSESLib, DATACLASSESLib, UNITMEASURELib,
// ENTITLEMENTSLib). No member of them is called: they mark what a class is.
namespace ACCOUNTABILITYCLASSESLib
{
    public interface IParty
    {
    }

    public interface IFinanceParty : IParty
    {
    }

    public interface IOrganization : IParty
    {
    }

    public interface IOrder
    {
    }
}

namespace DATACLASSESLib
{
    public interface IMaterialProduct
    {
    }
}

namespace UNITMEASURELib
{
    public interface IUnit
    {
    }
}

namespace ENTITLEMENTSLib
{
    /// <summary>
    /// The declarations name this type library in a using directive; nothing of it is used.
    /// </summary>
    internal interface IEntitlement
    {
    }
}
