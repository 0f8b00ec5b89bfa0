/*
 * Animator names shared by the code. Constants ending in AnimKey name animation keys. Those ending
 * in StateName must match the animator state names exactly, including their mixed language and
 * casing.
 */
namespace LansaRen.Cangkulan.Model
{
    public class AnimationKeyManager
    {
        public const string CangkulAnimKey = "Cangkul";
        public const string PutAnimKey = "Put";
        public const string ShowEffectAnimKey = "ShowEffect";
        public const string ExchangeAnimKey = "Exchange";
        public const string DrawAnimKey = "Draw";

        public const string IdleAnimStateName = "Idle";
        public const string IdleFirstTurnAnimStateName = "pemain_pertama_idle";
        public const string IdleLastCardAnimStateName = "pemain_1_idle";

        public const string IdleExchangeCardStateName = "exchange_idle";
        public const string IdleBalanceCardStateName = "balance_idle";
    }
}
