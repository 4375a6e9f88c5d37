namespace Zalvotia.Ics.AccessControl.Enum;

/// <summary>Who brushed: 0 is not known.</summary>
public enum AccessControlBrushTypeEnum
{
    Personnel = 1,
    Vehicle = 2
}

public enum AccessControlMemberType
{
    人员 = 1,
    车辆 = 2
}
