/*
 * Qarth state machine for GameplayMgr: the constructor installs GameplayStateFactory, and the
 * accessors expose the current state and its GameplayStateID.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class GameplayStateMachine : FSMStateMachine<GameplayMgr>
    {
        public GameplayStateMachine(GameplayMgr entity) : base(entity)
        {
            InitStateFactory();
        }

        public GameplayMgr.GamePlayState currentGameplayState
        {
            get
            {
                return currentState as GameplayMgr.GamePlayState;
            }
        }

        public GameplayMgr.GameplayStateID currentStateId
        {
            get
            {
                var gameplayState = currentGameplayState;
                // Falls back to NONE when no state is set or the current state is not a
                // GamePlayState.
                return gameplayState != null ? gameplayState.stateID : GameplayMgr.GameplayStateID.NONE;
            }
        }

        private void InitStateFactory()
        {
            // false is handed to the factory's alwaysCreate flag.
            stateFactory = new GameplayStateFactory(false);
        }
    }
}
