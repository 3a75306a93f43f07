/*
 * Order lifecycle states numbered 0 to 9; Order.TransferData passes Canceled, which is 8, to
 * ChangeState.
 */
using System.Runtime.InteropServices;

namespace ORDERSERVERLib
{
    [TypeIdentifier("88914914-C99B-11D3-97D9-0000E847A92C", "ORDERSERVERLib.OrderState")]
    public enum OrderState
    {
        Open = 0,
        confirmed = 1,
        preparing = 2,
        packed = 3,
        goingForDelay = 4,
        forTranfer = 5,
        Delayed = 6,
        IsOnTransfer = 7,
        Canceled = 8,
        completed = 9
    }
}
