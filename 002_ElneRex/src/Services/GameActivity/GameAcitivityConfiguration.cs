using System;
using System.Collections.Generic;
using Fenberia.Data;

namespace ElneRex.Services.GameActivity {
    /// <summary>
    /// Holds the ordered list of activity rules and the logger that reports matches. Both can be
    /// replaced through their setters.
    /// </summary>
    public class GameAcitivityConfiguration : IGameAcitivityConfiguration {
        private IEnumerable<GameActivitySpecification> _specifications;
        private IGameActivityLogger _logger;
        
        public GameAcitivityConfiguration() {
            Logger = new GameActivityLogger();

            // Several names appear twice, for the start and the completion of the same action. A
            // single status change can still satisfy several rules at once (an install's
            // completion is also a download). An action is the updater's status (uninstall has
            // none of its own: None; launch: Start; terminate: End), started and completed are its
            // Prepare and Complete sub-statuses.
            var specifications = new List<GameActivitySpecification> {
                new GameActivitySpecification("Install", d => d.Status == UpdaterStatus.Install && d.SubStatus == UpdaterSubStatus.Prepare),
                new GameActivitySpecification("Install", d => d.Status == UpdaterStatus.Install && d.SubStatus == UpdaterSubStatus.Complete),
                new GameActivitySpecification("Update", d => d.Status == UpdaterStatus.Update && d.SubStatus == UpdaterSubStatus.Prepare),
                new GameActivitySpecification("Update", d => d.Status == UpdaterStatus.Update && d.SubStatus == UpdaterSubStatus.Complete),
                new GameActivitySpecification("Uninstall", d => d.Status == UpdaterStatus.None && d.SubStatus == UpdaterSubStatus.Prepare),
                new GameActivitySpecification("Uninstall", d => d.Status == UpdaterStatus.None && d.SubStatus == UpdaterSubStatus.Complete),
                new GameActivitySpecification("Terminate", d => d.Status == UpdaterStatus.End && d.SubStatus == UpdaterSubStatus.Prepare),
                new GameActivitySpecification("Malfunction Detected", d => d.SubStatus == UpdaterSubStatus.Complete && d.Status != UpdaterStatus.End),
                new GameActivitySpecification("Launch", d => d.Status == UpdaterStatus.Start && (d.SubStatus == UpdaterSubStatus.Prepare || d.SubStatus == UpdaterSubStatus.Complete) && d.Status != UpdaterStatus.End),
                new GameActivitySpecification("Download", d => (d.SubStatus == UpdaterSubStatus.Prepare || d.SubStatus == UpdaterSubStatus.Complete) && (d.Status == UpdaterStatus.Install || d.Status == UpdaterStatus.Update))
            };

            // The list is built once per instance and exposed as it is, so callers can replace the
            // whole rule set.
            Specifications = specifications;
        }

        public IEnumerable<GameActivitySpecification> Specifications {
            get { return _specifications; }
            set { _specifications = value; }
        }
        public IGameActivityLogger Logger {
            get { return _logger; }
            set { _logger = value; }
        }
    }
}
