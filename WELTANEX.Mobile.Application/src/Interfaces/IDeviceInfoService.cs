/*
 * Declares conversion of a date and time into the device's display format as text.
 */
using System;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface IDeviceInfoService
    {
        string ConvertToDeviceTimeFormat(DateTime inputDateTime);
    }
}
