/*
 * Wraps JsonHash server data in two classes. ErrorInfo holds a failed command's raw hash together
 * with settable message and code data, and derives code and needReport from that data with
 * defaults. SpecialServerMessage takes a localized message plus frame and image names from a hash.
 */
using System;
using UnityEngine;
using Vellatix.Json;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme
{
    public class ErrorInfo
    {
        public ErrorInfo( JsonHash hash, string commandName )
        {
            this.hash = hash;
            this.commandName = commandName;
        }

        public JsonHash hash { get; private set; }
        public string message { get; set; }
        public JsonHash codeData { get; set; }
        public JsonHash data { get; set; }
        public string commandName { get; set; }

        public int code { 	
            // Returns -1 when codeData is null or has no "code" entry.
            get { return codeData != null ? codeData.GetInt( "code", -1 ) : -1; } 
        }

        public string codeString {
            // A code of zero or below reads as "unknown".
            get { return code > 0 ? code.ToString() : "unknown"; }
        }

        public bool needReport {
            // Defaults to true when codeData or its "needReport" entry is missing.
            get { return codeData != null ? codeData.GetBool( "needReport", true ) : true; }
        }

        public override string ToString()
        {
            return string.Format("command == {0}; hash == {1}", commandName, hash);
        }
    }
    

    public class SpecialServerMessage
    {
        private string _message;
        private string _frameToShow;
        private string _imageName;

        public SpecialServerMessage( JsonHash hash ) 
        {
            JsonHash messageHash;
            hash.TryGet("message", out messageHash, null);
            if (messageHash != null)
            {
                // The key is the enum name of the system language, such as "French". An empty or
                // missing entry falls back to "English", and if neither exists _message stays
                // null.
                messageHash.TryGet(Application.systemLanguage.ToString(), out _message, null);

                if (String.IsNullOrEmpty(_message))
                    messageHash.TryGet(SystemLanguage.English.ToString(), out _message, null);
            }   
     
            hash.TryGet("frame", out _frameToShow, null);
            hash.TryGet("imageName", out _imageName, null);
        }

        public string message {
            get { return _message; }
        }

        public UIFrameInfo frameToShow {
            // Resolved through Assets on every read rather than stored.
            get { return Assets.GetItem<UIFrameInfo>(_frameToShow); }
        }

        public string imageName {
            get { return _imageName; }
        }
    }
}
