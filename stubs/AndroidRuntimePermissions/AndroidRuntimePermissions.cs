// Stand-in for the Android runtime-permissions plugin (AndroidRuntimePermissions, PermissionEnum):
// this machine asks for no runtime permissions, so every permission is granted.
using System;

public enum PermissionEnum { Denied, Granted, ShouldAsk }

public static class AndroidRuntimePermissions
{
    public static PermissionEnum CheckPermission(string permission)
    {
        return PermissionEnum.Granted;
    }

    public static PermissionEnum[] CheckPermissions(string[] permissions)
    {
        return Array.ConvertAll(permissions, CheckPermission);
    }

    public static void RequestPermissionsAsync(string[] permissions, Action<string[], PermissionEnum[]> callback)
    {
        callback(permissions, CheckPermissions(permissions));
    }

    public static void OpenSettings() { }
}
