using System;
using System.Collections.Generic;

namespace Fenberia.Data
{
    public class StatusChangedArgs : EventArgs
    {
        public string ActivityId { get; set; }
        public Game Game { get; set; }
        public UpdaterStatus Status { get; set; }
        public UpdaterSubStatus SubStatus { get; set; }
        public UpdaterStatus PreviousStatus { get; set; }
        public UpdaterSubStatus PreviousSubStatus { get; set; }
        public IDictionary<string, string> Properties { get; set; }
    }
}
