/*
 * Builds the GameplayMgr state factory by registering one instance of each nested state class
 * under its GameplayStateID. The constructor hands alwaysCreate to the base factory and then
 * performs the nine registrations, leaving NONE without a state. Each registration stamps the id
 * into the state object first, which is how GameplayStateMachine later reports currentStateId.
 */
using UnityEngine;
using Qarth;

namespace SydaTia.Game
{
    public class GameplayStateFactory : FSMStateFactory<GameplayMgr>
    {
        /// <summary>
        /// GameplayStateMachine passes false for alwaysCreate.
        /// </summary>
        public GameplayStateFactory(bool alwaysCreate) : base(alwaysCreate)
        {
            InitStateCreator();
        }

        private void InitStateCreator()
        {
            //初始化关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelInit, new GameplayMgr.GameplayState_LevelInit());
            //开始关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelStart, new GameplayMgr.GameplayState_LevelStart());
            //进行关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelPlaying, new GameplayMgr.GameplayState_LevelPlaying());
            //死亡，观看广告
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelDying, new GameplayMgr.GameplayState_LevelDying());
            //复活关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelRevive, new GameplayMgr.GameplayState_LevelRevive());
            //通关
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelPass, new GameplayMgr.GameplayState_LevelPass());
            //死亡结束关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelOver, new GameplayMgr.GameplayState_LevelOver());
            //清算关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelClean, new GameplayMgr.GameplayState_LevelClean());
            //反转关卡
            RegisterGameplayState(GameplayMgr.GameplayStateID.LevelCreate, new GameplayMgr.GameplayState_LevelCreate());
        }

        private void RegisterGameplayState(GameplayMgr.GameplayStateID id, GameplayMgr.GamePlayState state)
        {
            // The id must be stamped before registration so currentStateId can read it back from
            // the active state.
            state.stateID = id;
            RegisterState(id, state);
        }
    }
}
