/*
 * Groups the command enums. The Description attribute on each send status gives the text shown to
 * users. Their underlying numbers follow declaration order, 0 for OK up to 8 for
 * FunctionalityUnsupported, as the trailing comments note.
 */
using System.ComponentModel;

namespace GalteNo.Models.HTTPModels
{
    public class Types
    {
        public enum CmdSendStatus
        {
            [Description("Success")]
            OK, //0
            [Description("Timed Out")]
            TimedOut, //1
            [Description("Bad Credentials")]
            BadCredentials, //2
            [Description("Unknown Error")]
            UnknownError, //3
            [Description("Security Certificate Trust Error")]
            TrustFailed, //4
            [Description("Connection Failed")]
            ConnectFailed, //5
            [Description("Insufficient Account Privileges")]
            InsufficientAccountPrivileges, //6
            [Description("File not found")]
            FileNotFound, //7
            [Description("Functionality Unsupported")]
            FunctionalityUnsupported, //8
        }

        /// <summary>
        /// Names the command interfaces a parameter can belong to. Parameter files list these names
        /// as Interface text.
        /// </summary>
        public enum CmdInterface
        {
            Power,
            Deter,
            Settings,
            Status,
        }
    }
}
