/*
 * Names the kinds of unit-action clips a sequence plays. Each member takes its value straight from
 * a BaseClipEvent id constant, so an id read from a clip can be cast to UnitActionType and then
 * compared or switched on by name. The enum keeps no numbers of its own: changing an id in
 * BaseClipEvent moves the matching member with it, and the order of the members here changes no
 * value.
 */
namespace IngameSequence
{
    /// <summary>
    /// The sheet of unit actions a sequence plays.
    /// </summary>
    public static class UnitActionListSheet
    {
        /// <summary>
        /// The kind of a clip, by the id its BaseClipEvent factory writes; error is a clip made
        /// without a kind (idNone).
        /// </summary>
        public enum UnitActionType
        {
            error = BaseClipEvent.idNone,
            /// <summary>
            /// Because every value is given explicitly, two members whose ids were equal would
            /// alias each other, and casting such an id back would show either name.
            /// </summary>
            wait = BaseClipEvent.idWait,
            func = BaseClipEvent.idFunc,
            emotion = BaseClipEvent.idEmotion,
            unitMove = BaseClipEvent.idMove,
            unitWarp = BaseClipEvent.idWarp,
            unitAttack = BaseClipEvent.idAttack,
            cutin = BaseClipEvent.idCutin,
            unitDead = BaseClipEvent.idDead,
            unitDamage = BaseClipEvent.idDamage,
            unitSkill = BaseClipEvent.idSkill,
            unitEffect = BaseClipEvent.idUnitEffect,
            unitHeal = BaseClipEvent.idHeal,
            unitTurnChange = BaseClipEvent.idTurnChange,
            roomStateChange = BaseClipEvent.idRoomStateChange,
            delay = BaseClipEvent.idDelay,
            unitRevival = BaseClipEvent.idRevival,
            combo = BaseClipEvent.idCombo,
            bulletEffect = BaseClipEvent.idBulletEffect,
            spawn = BaseClipEvent.idSpawn,
            treasure = BaseClipEvent.idTreasure,
            rescue = BaseClipEvent.idRescue,
            /// <summary>
            /// From here on, several member names differ from their id names (unitForward and
            /// idForwardUnit, focus and idFocusUnit), so searching by one name will not find the
            /// other.
            /// </summary>
            unitForward = BaseClipEvent.idForwardUnit,
            unitBackward = BaseClipEvent.idBackwardUnit,
            focus = BaseClipEvent.idFocusUnit,
            unitPosSwap = BaseClipEvent.idPosSwap,
            unitKnockBack = BaseClipEvent.idKnockBack,
            theaterStory = BaseClipEvent.idTheaterStory,
            unitExchange = BaseClipEvent.idExchange,
            dropTreasure = BaseClipEvent.idDropTreasure,
            closeRoom = BaseClipEvent.idCloseRoom,
            bossSpawn = BaseClipEvent.idBossSpawn,
            uiEffect = BaseClipEvent.idUiEffect,
            bpChange = BaseClipEvent.idBpChange,
            bpFull = BaseClipEvent.idBpFull,
            apChange = BaseClipEvent.idApChange,
            trapWakeup = BaseClipEvent.idTrapWakeup,
            trapFire = BaseClipEvent.idTrapFire,
            trapEnd = BaseClipEvent.idTrapEnd,
            trapStandby = BaseClipEvent.idTrapStandby,
            pause = BaseClipEvent.idPause,
            unpause = BaseClipEvent.idUnpause,
            enableDark = BaseClipEvent.idEnableDark,
            addDress = BaseClipEvent.idAddDress,
            observable = BaseClipEvent.idObservable,
            removeDress = BaseClipEvent.idRemoveDress,
            unitAvoid = BaseClipEvent.idAvoidUnit,
            bossDead = BaseClipEvent.idBossDead,
            unitPopupText = BaseClipEvent.idUnitPopupText,
            unitRotate = BaseClipEvent.idRotateUnit,
            /// <summary>
            /// escapeFromDungeon maps to idEscape, one more member whose name differs from its id.
            /// </summary>
            escapeFromDungeon = BaseClipEvent.idEscape,
            treasureOpen = BaseClipEvent.idTreasureOpen,
            knockBackByTreasure = BaseClipEvent.idKnockBackByTreasure,
            elemTextEffect = BaseClipEvent.idElemTextEffect,
            mimicSpawn = BaseClipEvent.idMimicSpawn,
            showMimic = BaseClipEvent.idShowMimic,
            addComboEffect = BaseClipEvent.idAddComboEffect,
            scoreBonusEffect = BaseClipEvent.idScoreBonusEffect,
            /// <summary>
            /// changeUnitElem and changeUnitAtkRange map to idChangeElem and idChangeAtkRange, with
            /// the word order changed.
            /// </summary>
            changeUnitElem = BaseClipEvent.idChangeElem,
            changeUnitAtkRange = BaseClipEvent.idChangeAtkRange,
            summonUnit = BaseClipEvent.idSummonUnit,
            unitReverseKnockBack = BaseClipEvent.idReverseKnockBack,
            unitCountDown = BaseClipEvent.idCountDown,
            /// <summary>
            /// A new clip kind needs its id constant in BaseClipEvent before a member can be added
            /// here, because each member's value is read from there.
            /// </summary>
            finishCountDown = BaseClipEvent.idFinishCountDown,
        }
    }
}
