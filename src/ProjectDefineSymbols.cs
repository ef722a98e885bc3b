using UnityEngine;

public static class ProjectDefineSymbols {
    public const string SYMBOL_NO_DEBUG_LOGS = "NO_DEBUG_LOGS";

    private static bool IsEditor =>
#if UNITY_EDITOR
        true;
#else 
        false;
#endif

    private static void LogInfo(string info) {
        if (IsEditor) {
            Debug.Log("<color=blue>Symbol Found: </color>" + info);
        }
    }

    private static void DisableRuntimeLogs() {
        if (!IsEditor) {
            Debug.unityLogger.logEnabled = false;
        }
        LogInfo("(runtime) No Debug Logs");
    }

    [RuntimeInitializeOnLoadMethod]
    private static void ApplySymbols() {
#if NO_DEBUG_LOGS
        DisableRuntimeLogs();
#endif
    }
}
