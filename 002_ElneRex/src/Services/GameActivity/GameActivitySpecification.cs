/*
 * Pairs an action name with a predicate over status-change arguments. Both are set once by the
 * constructor and exposed read-only, so a rule cannot change after it is created.
 */
using System;
using Fenberia.Data;


namespace ElneRex.Services.GameActivity {
    public class GameActivitySpecification {
        private readonly string _actionName;
        private readonly Predicate<StatusChangedArgs> _condition;

        public GameActivitySpecification(string actionName, Predicate<StatusChangedArgs> condition)  {
            _actionName = actionName;
            _condition = condition;
        }
        public string ActionName {
            get {
                return _actionName;
            }
        }
        public Predicate<StatusChangedArgs> Condition {
            get {
                return _condition;
            }
        }
    }
}
