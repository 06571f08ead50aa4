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

            // Several names appear twice, so one action name can match through more than one
            // condition. Some conditions test only the status, so a single status change can
            // satisfy several rules at once.
            var specifications = new List<GameActivitySpecification> {
                new GameActivitySpecification("Install", d => d.Action == GameAction.Install && d.Status == GameStatus.Started),
                new GameActivitySpecification("Install", d => d.Status == GameStatus.Completed),
                new GameActivitySpecification("Update", d => d.Action == GameAction.Update && d.Status == GameStatus.Started),
                new GameActivitySpecification("Update", d => d.Status == GameStatus.Completed),
                new GameActivitySpecification("Uninstall", d => d.Action == GameAction.Uninstall && d.Status == GameStatus.Started),
                new GameActivitySpecification("Uninstall", d => d.Status == GameStatus.Completed),
                new GameActivitySpecification("Terminate", d => d.Status == GameStatus.Started),
                new GameActivitySpecification("Malfunction Detected", d => d.Status == GameStatus.Completed && d.Action != GameAction.Terminate),
                new GameActivitySpecification("Launch", d => d.Action == GameAction.Launch && (d.Status == GameStatus.Started || d.Status == GameStatus.Completed) && d.Action != GameAction.Terminate),
                new GameActivitySpecification("Download", d => (d.Status == GameStatus.Started || d.Status == GameStatus.Completed) && (d.Action == GameAction.Install || d.Action == GameAction.Update))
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
