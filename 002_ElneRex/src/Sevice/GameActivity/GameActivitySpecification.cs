/*
 * Pairs an action name with a predicate over StatusChangedArgs. Both are fixed at construction and
 * exposed read-only.
 */
using System;
using Fenberia.Data;

namespace ElneRex.Sevice.GameActivity
{
    public class GameActivitySpecification
    {
        private readonly string _actionName;
        private readonly Predicate<StatusChangedArgs> _condition;

        /// <summary>
        /// Neither argument is checked for null.
        /// </summary>
        public GameActivitySpecification(string actionName, Predicate<StatusChangedArgs> condition)
        {
            _actionName = actionName;
            _condition = condition;
        }

        public string ActionName => _actionName;

        public Predicate<StatusChangedArgs> Condition => _condition;
    }
}
