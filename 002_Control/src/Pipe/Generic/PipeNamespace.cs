namespace Pipe.Generic
{
    /// <summary>
    /// 負責PIPE Server, Client的Event
    /// </summary>
    public enum PipeEventType
    {
        /// <summary>
        /// Values stay within one byte; MAX_EVENT (0xFF) is the highest.
        /// </summary>
        ShutDown_QuickMenu = 0x00,   //(Byte)00;
        SessionChange = 0x01,
        ALS = 0x02,

        MAX_EVENT = 0xFF,            //(Byte)FF;
    };

    /// <summary>
    /// Values start at 1, so 0 never means a valid session status.
    /// </summary>
    public enum SessionChange_Status
    {
        SessionLogon = 1,
        SessionLogoff = 2,
        SessionLock = 3,
        SessionUnlock = 4,
    }

    /// <summary>
    /// 負責PIPE Server, Client的CMD
    /// </summary>
    public enum PipeType_CMD
    {
        /// <summary>
        /// Like PipeEventType, command codes fit in one byte, up to MAX_CMD (0xFF).
        /// </summary>
        TouchPadControl = 0x00,

        MAX_CMD = 0xFF,
    }

    /// <summary>
    /// PIPE Server & Client 交換使用的EVENT Type
    /// 利用PIPE Server，將THService收到Notification觸發Event之訊息傳遞給UI QutCMD.exe
    /// 利用PIPE Server，將THService收到Session Change or Shut down而觸發Event之訊息傳遞給UI QutCMD.exe
    /// 但若是QuickCtrlCMD下達CMD要求THService相關指令時，則透過Pipe Client傳遞CMD給Pipe Server處理
    /// </summary>
    public struct struct_PipeEvent
    {
        /// <summary>
        /// Pairs an event code with a free-form status string; the struct does not check the
        /// string.
        /// </summary>
        public PipeEventType sEvent;
        public string sStatus;
        public struct_PipeEvent(PipeEventType typeEvent, string strStatus)
        {
            sEvent = typeEvent;
            sStatus = strStatus;
        }
    }

    /// <summary>
    /// PIPE Server & Client 交換使用的CMD Type
    /// 若是QuickCtrlCMD下達CMD要求THService相關指令時
    /// 則透過Pipe Client傳遞CMD給Pipe Server來處理
    /// </summary>
    public struct struct_PipeCMD
    {
        /// <summary>
        /// The same shape as struct_PipeEvent, but it carries a command code instead.
        /// </summary>
        public PipeType_CMD sCmd;
        public string sStatus;
        public struct_PipeCMD(PipeType_CMD typeCmd, string strStatus)
        {
            sCmd = typeCmd;
            sStatus = strStatus;
        }
    }
}
