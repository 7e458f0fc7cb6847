/*
 * Declares four delegate types, each taking no arguments and returning nothing, so handlers
 * receive no data.
 */
namespace RalvaTia {
    public delegate void DelegatePBMWFirmwareUpdateFinished();
    public delegate void DelegatePSWBENTFirmwareUpdateFinished();
    public delegate void DelegatePSWBENTFirmwareUpdateCancelled();
    public delegate void DelegateFirmwareUpdateDetected();

}
