/*
 * Permission codes, each numbered explicitly so the values stay fixed if members are reordered;
 * they run from 1 to 51 with 22 left out.
 */
namespace FleetApp.Sdk.Enums
{
    public enum Rights
    {
        History = 1,
        Driverslog = 2,
        Filter = 3,
        Settings = 4,
        Geofence = 5,
        Nearest = 6,
        Speed = 7,
        GeoInHistory = 8,
        EditAlias = 9,
        IconColor = 10,
        AbsentEditable = 11,
        AbsentVisible = 12,
        Info1Editable = 13,
        Info2Editable = 14,
        Info3Editable = 15,
        CategoryResource = 16,
        DriverslogPrint = 17,
        DriverslogExport = 18,
        GarminOrders = 19,
        OdometerEditable = 20,
        Reports = 21,
        /// <summary>
        /// No member has value 22; casting 22 to Rights still succeeds, but Enum.IsDefined returns
        /// false and ToString gives "22".
        /// </summary>
        ConfirmHistoryDriverslog = 23,
        HourmeterEditable = 24,
        HistoryNotVisibleStartStop = 25,
        SpecialSetup = 26,
        DriverslogSetup = 27,
        SearchDevice = 28,
        ShowYear = 29,
        ForwardingMessages = 30,
        SMSPasscode = 31,
        DirectToSearch = 32,
        ColorAliasList = 33,
        LogbookInHistoryDriverslog = 34,
        Input2Editable = 35,
        Input3Editable = 36,
        Input4Editable = 37,
        ChangePassword = 38,
        ShowSatellites = 39,
        Input1Editable = 40,
        ChargeTextEditable = 41,
        EmergencyCenter = 42,
        MultiUser = 43,
        PurposeDriverNotEditable = 44,
        TourManager = 45,
        PickDriver = 46,
        IgnoreSpeed = 47,
        /// <summary>
        /// IgnoreSpeed_ is a separate member from IgnoreSpeed, so parsing by name must keep the
        /// trailing underscore.
        /// </summary>
        IgnoreSpeed_ = 48,
        DalreVel = 49,
        DriverslogOtherDisabled = 50,
        ConsolidateTrips = 51
    }
}
