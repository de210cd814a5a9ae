/*
 * Checks and requests Android runtime permissions and reports the result through one stored
 * callback. PermissionRequest stores the options and callback, clears earlier flags and calls
 * UseRuntimePermission. That method asks only for permissions that need asking and opens a reason
 * dialog or a settings dialog when they are refused. _isRequestPermission blocks a new request
 * until a dialog handler clears it. After the player is sent to system settings, the next Escape
 * press seen by Update lets FixedUpdate check all permissions again, so an active PermissionTest
 * instance is needed in the scene for that step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MSDKHelper {
    public class PermissionTest : MonoBehaviour {
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";

        /// <summary>
        /// The default set, used when PermissionRequest is given no array.
        /// </summary>
        private static readonly string[] RequestPermissionArray =
        {
        ExternalStorageWrite,
        ReadPhoneState,
    };

        /// <summary>
        /// The callback and options are static, so a new PermissionRequest replaces those of any
        /// request still in progress.
        /// </summary>
        private static System.Action<bool> _active;
        private static string[] _requestPermissionArray;
        private static bool _isOpenSetting, _isLeaveGame;
        private static string _noticeText, _openSettingWarning = "";
        private bool _isKeyEscape;
        private static bool _isRequestPermission;


        /// <summary>
        /// isLeaveGame makes the second dialog button quit the game. An empty noticeText or
        /// openSettingWarning selects the built-in text.
        /// </summary>
        public static void PermissionRequest(System.Action<bool> active, string[] requestPermissionArray = null, bool isLeaveGame = true, string noticeText = "", string openSettingWarning = "") {
            _isLeaveGame = isLeaveGame;
            _noticeText = noticeText;
            _openSettingWarning = openSettingWarning;
            _active = active;
            // 過去の情報を初期化
            _isRequestPermission = default;
            _isOpenSetting = default;

            // 使用するパーミッションの要求
            _requestPermissionArray = requestPermissionArray ?? RequestPermissionArray;
            UseRuntimePermission(_requestPermissionArray);
        }

        public static bool IsPermission(string permission) {
            var result = AndroidRuntimePermissions.CheckPermission(permission);
            return result.Equals(PermissionEnum.Granted);
        }
        /// <summary>
        /// Returns false as soon as any result is Denied or ShouldAsk. Only all Granted returns
        /// true, and an empty array also returns true.
        /// </summary>
        private static bool IsPermission(string[] permissions) {
            // すべてのパーミッションのチェック
            var results = AndroidRuntimePermissions.CheckPermissions(permissions);
            foreach (var result in results)
                if (result.Equals(PermissionEnum.Denied) ||
                    result.Equals(PermissionEnum.ShouldAsk))
                    return false;
            return true;
        }
        /// <summary>
        /// The flag is set before leaving the app, so FixedUpdate knows to check again when Escape
        /// is next seen.
        /// </summary>
        public static void OpenSettingAndChangePermission() {
            _isOpenSetting = true;
            AndroidRuntimePermissions.OpenSettings();
        }

        //バックキーを押した場合の判定処理
        private void Update() {
            // This flag is not cleared here. Once a return from settings has also been flagged,
            // FixedUpdate runs its check once and clears both flags.
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKey(KeyCode.Escape)) {
                _isKeyEscape = true;
                DebugTest.Log($"触发 权限设置");
            }
        }
        private void FixedUpdate() {
            // Both flags are cleared before the check, so it runs once per return from settings.
            // On refusal, the only result is a dialog whose button quits the app; the callback is
            // not called.
            if (_isKeyEscape && _isOpenSetting) {
                _isKeyEscape = false;
                _isOpenSetting = false;
                bool isPermission = IsPermission(_requestPermissionArray);
                DebugTest.Log($"触发 权限设置=> {isPermission}");
                if (isPermission)
                    _active?.Invoke(true);

                else main.Instance.mainDialog.view(result => {
                    Application.Quit();
                }, "\u3000\u3000\u3000\u3000\u3000\u3000温馨提示\n\n" + "\u3000\u3000" + $"获取授权失败，请在“设置->应用程序->{Application.productName}->权限”中给予授权！", "知道了");
            }
        }
        /// <summary>
        /// Checks the permissions in order. The first Denied one opens the settings dialog, reports
        /// false and stops. ShouldAsk ones are collected and requested together, and when there are
        /// none the callback gets true at once. An exception reports false.
        /// </summary>
        private static void UseRuntimePermission(string[] requestPermission) {

            // リクエスト中は、リクエストしない(重複判定よけ)
            if (_isRequestPermission) { return; }
            _isRequestPermission = true;

            try {
                List<string> requestList = new List<string>();
                // 要求するパーミッションのチェック
                for (var i = 0; i < requestPermission.Length; i++) {
                    var index = requestPermission[i];
                    var result = AndroidRuntimePermissions.CheckPermission(index);

                    // 使用許可が出されていない場合
                    if (result.Equals(PermissionEnum.Denied)) {
                        // 設定で要求
                        OnRequestOpenSettingHandler();
                        _active?.Invoke(false);
                        return;
                    }

                    // 理由を表示する必要がある場合
                    else if (result.Equals(PermissionEnum.ShouldAsk))
                        requestList.Add(index);
                }

                // In the reply, Denied outranks ShouldAsk. Results Granted and ShouldAsk reopen
                // the reason dialog, Granted and Denied open the settings dialog, and only all
                // granted calls back true.
                if (requestList.Count > 0) {
                    // 理由を表示して使用パーミッションを要求
                    AndroidRuntimePermissions.RequestPermissionsAsync(requestList.ToArray(), (permissions, requestPermissions) => {
                        var isRequestShouldAsk = false;
                        var isRequestDenied = false;
                        for (var i = 0; i < requestPermissions.Length; i++) {
                            var requestPermission = requestPermissions[i];
                            // 使用許可が出されていない場合
                            if (requestPermission.Equals(PermissionEnum.Denied)) {
                                isRequestDenied = true;
                                break;
                            }
                            // 理由を表示する必要がある場合
                            if (requestPermission.Equals(PermissionEnum.ShouldAsk))
                                isRequestShouldAsk = true;
                        }

                        // 使用許可が出されていない場合
                        if (isRequestDenied)
                            // 設定で要求
                            OnRequestOpenSettingHandler();
                        // 理由を表示する必要がある場合
                        else if (isRequestShouldAsk)
                            OnRequestPermissionAlertHandler();
                        else
                            _active?.Invoke(true);
                    });
                }
                else
                    _active?.Invoke(true);
            }
            catch (System.Exception ex) {
                _active?.Invoke(false);
                DebugTest.Log(ex.StackTrace);
            }
        }


        /// <summary>
        /// Agreeing runs the request again with the stored array; declining quits only when
        /// _isLeaveGame is set.
        /// </summary>
        private static void OnRequestPermissionAlertHandler() {
            // 最後にリクエストしたので、再度リクエスト可能
            _isRequestPermission = false;
            var text = string.IsNullOrEmpty(_noticeText) ? $"访问设备上权限是必要的，如不授予该权限将无法正常游戏。请放心，我们保证权限仅用于必要功能。" : _noticeText;
            var lastText = _isLeaveGame ? "暂时离开" : "知道了";
            main.Dialog(result => {
                if (result)
                    UseRuntimePermission(_requestPermissionArray);
                else if (_isLeaveGame)
                    // ゲームを終了
                    Application.Quit();
            }, "\u3000\u3000\u3000\u3000\u3000\u3000权限提示\n\n" + "\u3000\u3000" + text, "授权", lastText);
        }
        private static void OnRequestOpenSettingHandler() {
            // 最後にリクエストしたので、再度リクエスト可能
            _isRequestPermission = false;

            // A custom warning replaces only the opening phrase; the path to the settings page is
            // still added.
            var text = string.IsNullOrEmpty(_openSettingWarning) ? $"获取授权失败，请在“设置->应用程序->{Application.productName}->权限”中给予授权！也可以点击“重新授权”进入设置界面重新授予权限！" : $"{_openSettingWarning},请在“设置->应用程序->{Application.productName}->权限”中给予授权！也可以点击“重新授权”进入设置界面重新授予权限！";
            var lastText = _isLeaveGame ? "知道了" : "稍后进入";
            main.Dialog(result => {
                if (result)
                    OpenSettingAndChangePermission();

                // With _isLeaveGame set, the game quits after the second button; opening settings
                // keeps it running.
                else if (_isLeaveGame)
                    // ゲームを終了
                    LeaveGame();
            }
            , "\u3000\u3000\u3000\u3000\u3000\u3000温馨提示\n\n" + "\u3000\u3000" + text, "重新授权", lastText);
        }
        static void LeaveGame() {
            // ゲームを終了
            Application.Quit();
        }
    }
}
