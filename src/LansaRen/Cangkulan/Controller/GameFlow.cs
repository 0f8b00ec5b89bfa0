/*
 * Runs the turn loop of a four-seat card game inside Unity coroutines. Start deals the hands
 * through FirstTurn, and each turn then begins in InitPlayerTurn. That method starts a countdown
 * (StartTimer), the turn logic (PlayerTurn) and a watcher (StartWatchPlayerAction). The watcher
 * waits until one of three public flags is set, then hands control to DrawCard, PutCard or
 * Validation. Those routines end the trick or pass the turn by calling InitPlayerTurn again. Seat
 * 0 is the local owner, who acts through UI callbacks; the other seats are played automatically
 * through GManager.
 */
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using LansaRen.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
    public class GameFlow : MonoBehaviour
    {
        public GameManager GManager;
        public GameViewManager GVManager;

        /// <summary>
        /// Whatever the inspector holds here, Awake replaces it with 20 seconds.
        /// </summary>
        [SerializeField] private float _playerTurnDuration;

        /// <summary>
        /// Seconds left in the current turn. StartTimer counts it down from _playerTurnDuration.
        /// </summary>
        public float CurrentTime;
        /// <summary>
        /// Set when the current player's turn has ended, whether by timeout, by having no legal
        /// move or by finishing a put. StartTimer stops when it becomes true, and the watcher and
        /// selection loops also read it. InitPlayerTurn resets it.
        /// </summary>
        public bool IsWaitProcessDone;
        public bool IsParalelProcessDone;
        /// <summary>
        /// Set by the turn logic when the player must draw. DrawCard clears it before restarting
        /// the watcher so that the watcher does not branch straight back into DrawCard.
        /// </summary>
        public bool IsDrawCard;
        public bool IsTurnAgain;
        public bool HasPutCard;
        /// <summary>
        /// True whenever the current player is not the owner. For the owner it starts false and is
        /// set true once the owner has put a card or taken the play area.
        /// </summary>
        public bool HasOwnerPutCard;
        public bool IsAnimationDone;
        /// <summary>
        /// Marks that the current player can neither put nor draw. Validation then gives them the
        /// whole play area instead of clearing it.
        /// </summary>
        private bool _isPlayerPutFromPlayArea;
        private bool _isNotificationDone;
        private bool _isSplitDone;

        /// <summary>
        /// Play type chosen after a leading booster, stored as an int cast of CardType. The value
        /// -1 means nothing has been chosen yet. InitPlayerTurn resets it and ChooseType sets it.
        /// </summary>
        private int _selectedChangeType;

        /// <summary>
        /// Seat index picked as the Exchange target, with -1 meaning not chosen yet. It is reset
        /// per turn and set by ChooseExchange or by the fallback in PutCard.
        /// </summary>
        private int _selectedExchanged;

        public GameObject SelectTypePanel;
        public GameObject BoosterEffectPanel;

        [SerializeField] private GameObject _wildCardEffect;
        [SerializeField] private GameObject _addRoundEffect;
        [SerializeField] private GameObject _firstDrawCardAnimation;

        public Transform[] PlayersTransform;
        public Animator[] PlayerAnim;
        public Animator[] LastCardAnim;
        [SerializeField] private Animator[] _takeCardFromPlayAreaAnim;
        public Animator FirstTurnAnim;
        public Card CurrentCard;

        private GameObject _currentCardObject;

        public Image BoosterEffectImage;
        [SerializeField] private Image _selecTypeImage;
        /// <summary>
        /// Indexed by (int)Booster in SelectPlayType and ShowBoosterEffect, so its order must match
        /// the Booster enum.
        /// </summary>
        public Sprite[] BoosterCardSprite;

        /// <summary>
        /// Handles kept so a running timer or turn coroutine can be stopped by StopCoroutine.
        /// _timer becomes null when the countdown finishes on its own.
        /// </summary>
        private IEnumerator _timer;
        private IEnumerator _playerTurn;

        [SerializeField] private Animator _balanceAnimation;
        [SerializeField] private AnimationManager _animatioonManager;
        [SerializeField] private AlertTimerSoundManager _alertManager;

        private void Awake()
        {
            IsWaitProcessDone = false;
            _playerTurnDuration = 20;
        }

        /// <summary>
        /// The pool is set up before the model and view, and dealing starts only after all three
        /// exist.
        /// </summary>
        private void Start()
        {            
            GManager.Factory.InitPool();
            GManager.InitModel();
            GManager.InitView();
            StartCoroutine(FirstTurn());            
        }

        /// <summary>
        /// Resets the per-turn state and starts three coroutines that run side by side. The
        /// countdown can set IsWaitProcessDone. The turn logic sets one of the action flags. The
        /// watcher reacts to whichever flag comes first.
        /// </summary>
        public void InitPlayerTurn()
        {
            IsWaitProcessDone = false;
            IsDrawCard = false;
            HasPutCard = false;

            _selectedChangeType = -1;
            _selectedExchanged = -1;

            // Only the owner has to put a card by hand, so for any other seat this flag starts out
            // true.
            if (!GManager.IsOwner())
            {
                HasOwnerPutCard = true;
            }
            else
            {
                HasOwnerPutCard = false;
            }

            FirstTurnAnim.SetBool("ShowEffect", false);

            GManager.ActiveGlowCurrentPlayer();
            // A countdown from the previous turn may still be running if the turn ended by an
            // action rather than a timeout. Stopping it keeps two timers from writing to
            // CurrentTime at once.
            if (_timer != null)
            {
                StopCoroutine(_timer);
            }

            _alertManager.StopAlert();
            _timer = StartTimer();
            _playerTurn = PlayerTurn();

            StartCoroutine(_timer);
            StartCoroutine(_playerTurn);
            StartCoroutine(StartWatchPlayerAction());
        }

        /// <summary>
        /// Deals one hand per seat at staggered delays while the split animation and its sound loop
        /// play. It then opens the first card, shows the first-turn badge over the starting player
        /// and starts the first turn. The waits before the first card is opened add up to
        /// 0.61+0.4+0.4+0.3+0.38 = 2.09 seconds.
        /// </summary>
        public IEnumerator FirstTurn()
        {
            _firstDrawCardAnimation.SetActive(true);
            SFXManager.Instance.PlaySoundLoop(SFX.SplitCard);
            yield return new WaitForSeconds(0.61f);
            GManager.InitPlayerCard(0);
            yield return new WaitForSeconds(0.4f);
            GManager.InitPlayerCard(1);
            yield return new WaitForSeconds(0.4f);
            GManager.InitPlayerCard(2);
            yield return new WaitForSeconds(0.3f);
            GManager.InitPlayerCard(3);
            SFXManager.Instance.StopSoundLoop(SFX.SplitCard);
            yield return new WaitForSeconds(0.38f);
           
            GManager.OpenFirstCard();
            _firstDrawCardAnimation.SetActive(false);

            // Passing false to SetParent keeps the badge's local layout. The anchored position is
            // then reset to the shared notification position under the new parent.
            FirstTurnAnim.transform.SetParent(PlayersTransform[GManager.CurrentTurn], false);
            RectTransform rect = FirstTurnAnim.GetComponent<RectTransform>();
            rect.anchoredPosition = InGameViewConfigurator.FirstTurnNotificationPos;
            
            FirstTurnAnim.SetBool("ShowEffect", true);            

            SFXManager.Instance.PlaySound(SFX.RoundWinner);            
            yield return new WaitForSeconds(1);
                        
            // Setting this right before InitPlayerTurn has no lasting effect, because
            // InitPlayerTurn resets it to false first thing.
            IsWaitProcessDone = true;

            InitPlayerTurn();
        }

        /// <summary>
        /// Decides the current player's move from two checks made once at the start of the turn:
        /// whether a card can be put and whether the deck can be drawn from. The owner gets an
        /// interactive hand and, when a draw is possible, the draw button. Other seats wait 1.5
        /// seconds and then either auto-put (setting HasPutCard) or request a draw (setting
        /// IsDrawCard).
        /// </summary>
        public IEnumerator PlayerTurn()
        {

            Debug.Log("current player " + GManager.CurrentTurn + " : ");
            bool canPlayerPutCard = GManager.CanCurrentPlayerPutCard();
            bool canPlayerDrawDeck = GManager.CanCurrentPlayerDrawCardFromDeck();
            _isPlayerPutFromPlayArea = false;

            if (GManager.IsOwner())
            {
                GManager.DeattachActionFromOwnerCard();
                PlayerCardsViewer cardViewer = (PlayerCardsViewer)GManager.PlayerCardView[GManager.CurrentTurn];
                // A hand that is not grouped gets per-card actions. A grouped hand is rebuilt
                // around one group: the play area's current type when the player can follow it,
                // otherwise the last non-grouping index held by the view manager.
                if (!cardViewer.IsGrouping)
                {
                    GManager.AttachActionToCard();
                }
                else if (GManager.PlayAreaModel.IsPlayAreaEmpty() || !canPlayerPutCard)
                {
                    GManager.CreateViewGroupingCard(GVManager.LastNotGroupingIndex);
                }
                else if (canPlayerPutCard)
                {
                    GManager.CreateViewGroupingCard((int)GManager.PlayAreaModel.CurrentPlayType);
                }

                if (!canPlayerPutCard)
                {
                    // With nothing to put or draw, the turn ends at once. Setting
                    // IsWaitProcessDone stops the timer and wakes the watcher, which then reaches
                    // Validation through _isPlayerPutFromPlayArea.
                    if (!canPlayerDrawDeck)
                    {
                        _isPlayerPutFromPlayArea = true;
                        IsWaitProcessDone = true;
                    }
                    else
                    {
                        GManager.DrawButton.SetActive(true);
                    }
                }
            }
            else
            {
                if (!canPlayerPutCard)
                {
                    if (!canPlayerDrawDeck)
                    {
                        _isPlayerPutFromPlayArea = true;
                        IsWaitProcessDone = true;
                    }
                    else
                    {
                        yield return new WaitForSeconds(1.5f);
                        IsDrawCard = true;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(1.5f);
                    GManager.AutoPutCardCurrentPlayer();
                    HasPutCard = true;
                }
            }            
        }

        /// <summary>
        /// Polls once per frame until one of the three flags is set, then runs the matching step. A
        /// draw takes priority over a put, and a put takes priority over the end-of-turn flag. In
        /// the end-of-turn case, which covers a timeout, the turn logic is stopped and the move is
        /// forced: an automatic put if one is legal, else a draw, else taking the play area.
        /// </summary>
        public IEnumerator StartWatchPlayerAction()
        {                       
            while (!HasPutCard && !IsDrawCard && !IsWaitProcessDone)
            {                
                yield return null;
            }

            if (IsDrawCard)
            {
                StartCoroutine(DrawCard());
            }
            else if (HasPutCard)
            {
                Debug.Log("put card " + GManager.CurrentTurn);
                StartCoroutine(PutCard());
            }
            else if (IsWaitProcessDone)
            {
                StopCoroutine(_playerTurn);
                bool canPlayerPutCard = GManager.CanCurrentPlayerPutCard();
                if (canPlayerPutCard)
                {
                    Debug.Log("put card " + GManager.CurrentTurn);
                    if (GManager.IsOwner())
                    {
                        // For the owner the automatic put goes through the first put-card
                        // controller rather than GManager.AutoPutCardCurrentPlayer.
                        GManager.PutCardPlayerController[0].AutoPutCard();
                        HasPutCard = true;
                        HasOwnerPutCard = true;
                    }
                    else
                    {
                        GManager.AutoPutCardCurrentPlayer();
                        HasPutCard = true;
                    }
                    StartCoroutine(PutCard());
                }
                else if (GManager.CanCurrentPlayerDrawCardFromDeck())
                {
                    GManager.DrawButton.SetActive(false);
                    StartCoroutine(DrawCard());
                }
                else if (_isPlayerPutFromPlayArea)
                {
                    Debug.Log("validation because time out");
                    StartCoroutine(Validation());
                }
            }
        }

        /// <summary>
        /// Counts CurrentTime down from the turn length, yielding first and then updating the
        /// displayed timer. The alert starts once, on the first frame below 5 seconds. The loop
        /// also ends early when IsWaitProcessDone is set by something else; in that case the
        /// timeout sound is skipped because CurrentTime is still above zero. On exit
        /// IsWaitProcessDone is forced true, which is what turns a timeout into the forced move in
        /// StartWatchPlayerAction.
        /// </summary>
        public IEnumerator StartTimer()
        {
            CurrentTime = _playerTurnDuration;
            bool isMarkPlay = false;

            while (CurrentTime > 0 && !IsWaitProcessDone)
            {
                yield return null;
                GManager.UpdateCurrentTimer(CurrentTime, _playerTurnDuration);
                CurrentTime -= Time.deltaTime;
                if(CurrentTime < 5 && !isMarkPlay)
                {
                    isMarkPlay = true;
                    _alertManager.PlayAlert();
                }
            }

            _alertManager.StopAlert();

            if (CurrentTime <= 0)
            {
                SFXManager.Instance.PlaySound(SFX.TimeOut);
            }
            
            GManager.UpdateCurrentTimer(0, _playerTurnDuration);

            IsWaitProcessDone = true;
            _timer = null;
        }

        /// <summary>
        /// Draws cards one at a time into the current player's model, playing the draw animation
        /// each time. It stops at the first card that matches the play area's current type or is a
        /// booster, or when the deck runs out. The do-while always draws at least once, so it
        /// relies on the deck being non-empty. Both callers check CanCurrentPlayerDrawCardFromDeck
        /// before starting it.
        /// </summary>
        public IEnumerator DrawCard()
        {
            bool isOwner = GManager.IsOwner();

            EnemyCardsViewer ev = null;
            TempCardsViewer tcv = GManager.TempCardView;

            bool isFound = false;
            Animator anim = PlayerAnim[GManager.CurrentTurn];
            Player currentPlayer = GManager.PlayerModels[GManager.CurrentTurn];

            if (isOwner)
            {
                GManager.DeattachActionFromOwnerCard();
            }
            else
            {
                GManager.RememberDrawCardTypeAI();
                ev = (EnemyCardsViewer)GManager.PlayerCardView[GManager.CurrentTurn];
            }
            Animator lastCardAnim = LastCardAnim[GManager.CurrentTurn];
            lastCardAnim.SetBool("ShowEffect", false);

            GameObject cObject;
            int deckCount;
            do
            {
                Card c = GManager.DeckModel.GetCardFromDeck();
                currentPlayer.AddCard(c);

                SFXManager.Instance.PlaySound(SFX.DrawCard);                
                yield return StartCoroutine(_animatioonManager.WaitTriggerAnimationDone(anim, "Cangkul", "Idle"));                

                if (isOwner)
                {
                    // The owner's drawn cards are shown in the temporary viewer first. When a
                    // match is found they go back to the pool and the whole hand is rebuilt from
                    // the model.
                    cObject = GManager.Factory.InstansiateCard(CardFactoryType.Other, c);
                    tcv.AddCard(cObject);                    
                }
                else
                {                    
                    GVManager.AddCardToCurrentEnemy(ev, currentPlayer.Cards.Count);
                }

                deckCount = GManager.DeckModel.GameDeck.Count;
                GManager.DeckView.UpdateView(deckCount);
                // For example, if the current play type is hearts, non-booster spades keep the
                // loop going, while the first heart or any booster ends it.
                isFound = c.Type == GManager.PlayAreaModel.CurrentPlayType || c.IsBooster;

                yield return null;
            } while (!isFound && deckCount != 0);

            yield return new WaitForSeconds(1);

            // If no match was drawn, the temporary cards are left in place here.
            // TakeCardFromPlayArea, reached via Validation, empties that viewer later.
            if (isOwner)
            {
                if (isFound)
                {
                    List<Card> currentPlayerCard = currentPlayer.Cards;
                    int cardCount = currentPlayerCard.Count;
                    int cardCountTempCardView = GManager.TempCardView.Cards.Count;

                    for (int i = 0; i < cardCountTempCardView; i++)
                    {
                        cObject = tcv.RemoveCard(0);
                        GManager.Factory.AddPool(CardFactoryType.Other, cObject);
                    }
                    GManager.CreateOwnerCardView();
                }
            }

            // After a successful draw, the turn logic and the watcher start again for the same
            // player. The countdown is not restarted, so the player keeps only the time that was
            // left.
            if (GManager.CanCurrentPlayerPutCard())
            {
                IsDrawCard = false;
                StopCoroutine(_playerTurn);
                _playerTurn = PlayerTurn();
                StartCoroutine(_playerTurn);
                StartCoroutine(StartWatchPlayerAction());
            }
            else
            {                
                // The drawn cards still cannot be played, so the player takes the play area.
                GManager.DisableViewCurrentPlayer();
                _isPlayerPutFromPlayArea = true;
                Debug.Log("validation because draw card");
                StartCoroutine(Validation());
            }
        }

        /// <summary>
        /// Moves the card at GManager.IndexPutCard from the current hand into the play area, first
        /// in the model and then in the view. It resolves booster effects, and after that ends the
        /// game, ends the trick, or passes the turn. Because it yields while effects play, the
        /// timer keeps running. A timeout during a selection panel is caught by the -1 fallbacks
        /// below.
        /// </summary>
        public IEnumerator PutCard()
        {            
            bool isOwner = GManager.IsOwner();
            Animator anim = PlayerAnim[GManager.CurrentTurn];

            CurrentCard = GManager.PlayerModels[GManager.CurrentTurn].PutCard(GManager.IndexPutCard);
            GManager.PlayAreaModel.AddCard(GManager.CurrentTurn, CurrentCard);

            int cardCount = GManager.PlayerModels[GManager.CurrentTurn].Cards.Count;

            GameObject cObject;
            if (isOwner)
            {
                PlayerCardsViewer cardViewer = (PlayerCardsViewer)GManager.PlayerCardView[GManager.CurrentTurn];
                GManager.DeattachActionFromOwnerCard();
                // An ungrouped hand view maps one to one onto the model, so just the put object is
                // returned to the Player pool. A grouped view is rebuilt from the model instead.
                if (!cardViewer.IsGrouping)
                {
                    cObject = cardViewer.RemoveCard(GManager.IndexPutCard);
                    GManager.Factory.AddPool(CardFactoryType.Player, cObject);
                }
                else
                {
                    GManager.CreateOwnerCardView();
                }

            }
            else
            {
                EnemyCardsViewer cardViewer = (EnemyCardsViewer)GManager.PlayerCardView[GManager.CurrentTurn];
                GVManager.RemoveCardFromCurrentEnemy(cardViewer, cardCount);
                yield return StartCoroutine(_animatioonManager.WaitTriggerAnimationDone(anim, "Put", "Idle"));                
            }

            // A booster that leads the trick sets the play type, chosen by the player or the AI. A
            // booster played later only takes on the current type at the next step.
            if (CurrentCard.IsBooster && GManager.PlayAreaModel.IsFirstCard())
            {
                yield return new WaitForSeconds(0.5f);
                Booster booster;
                if (CurrentCard.Type == CardType.AddRound)
                {
                    booster = Booster.AddRound;
                }
                else if (CurrentCard.Type == CardType.Exchange)
                {
                    booster = Booster.Exchange;
                }
                else if (CurrentCard.Type == CardType.Balance)
                {
                    booster = Booster.Balance;
                }
                else
                {
                    booster = Booster.Wild;
                }

                yield return StartCoroutine(SelectPlayType(booster));

                // If the turn ran out before the owner picked a type, the player's most common
                // card type is used.
                if (IsWaitProcessDone && _selectedChangeType == -1)
                {
                    _selectedChangeType = (int)GManager.PlayerModels[GManager.CurrentTurn].MostCardType();
                }
                CardType playType = (CardType)_selectedChangeType;
                Debug.Log("select " + playType.ToString() + " as a play type ");
                GManager.SetPlayType(playType);
            }


            if (CurrentCard.IsBooster)
            {
                // Copying the play type onto the booster lets the OpenBooster factory show which
                // type it stands for.
                CurrentCard.BoosterType = GManager.PlayAreaModel.CurrentPlayType;

                cObject = GManager.Factory.InstansiateCard(CardFactoryType.OpenBooster, CurrentCard);
            }
            else
            {
                cObject = GManager.Factory.InstansiateCard(CardFactoryType.Other, CurrentCard);
            }
            _currentCardObject = cObject;
            GManager.PlayAreaViewer[GManager.CurrentTurn].SetPlayerArea(cObject);

            SFXManager.Instance.PlaySound(SFX.CardDown);

            if (GManager.IsGameDone())
            {
                StartCoroutine(Finish());
            }
            else
            {
                if (CurrentCard.Type == CardType.AddRound)
                {                    
                    // Calls GManager.AddRound, which is different from this class's private
                    // AddRound coroutine used further down.
                    GManager.AddRound();
                    yield return StartCoroutine(ShowBoosterEffect(Booster.AddRound));

                }
                else if (CurrentCard.Type == CardType.Exchange)
                {
                    yield return StartCoroutine(ShowBoosterEffect(Booster.Exchange));
                    GManager.SetCardAmountExchangePanel();
                    if (GManager.IsOwner())
                    {
                        yield return StartCoroutine(SelectExchange());
                        // If the owner never picked a target before the timeout, the seat with the
                        // fewest cards other than the current player is chosen, which is the same
                        // choice the AI makes.
                        if (IsWaitProcessDone && _selectedExchanged == -1)
                        {
                            _selectedExchanged = GManager.FindPlayerWithLowestCardAmountExceptMe();
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);
                        _selectedExchanged = GManager.FindPlayerWithLowestCardAmountExceptMe();
                    }
                    yield return new WaitForSeconds(1);

                    yield return StartCoroutine(ExchangeCard());
                }
                else if (CurrentCard.Type == CardType.Balance)
                {
                    yield return StartCoroutine(ShowBoosterEffect(Booster.Balance));
                    yield return StartCoroutine(Balance());
                }
                else if (CurrentCard.Type == CardType.Wild)
                {
                    yield return StartCoroutine(ShowBoosterEffect(Booster.Wild));
                    yield return StartCoroutine(WildCard());
                }

                if (GManager.PlayerModels[GManager.CurrentTurn].Cards.Count == 1)
                {
                    yield return new WaitForSeconds(0.5f);
                    Animator lastCardAnim = LastCardAnim[GManager.CurrentTurn];
                    lastCardAnim.SetBool("ShowEffect", true);
                    SFXManager.Instance.PlaySound(SFX.LastCard);
                }

                // Marks the turn as finished so that the countdown stops before the next step.
                IsWaitProcessDone = true;

                if (CurrentCard.Number == CardNumber.A)
                {
                    GManager.RememberSpecialCardTypeAI();
                }


                GManager.DisableViewCurrentPlayer();

                if (GManager.IsRoundOver())
                {
                    Debug.Log("validation because putcard");
                    StartCoroutine(Validation());
                }
                else
                {
                    // The turn logic may still be waiting from a previous start, so it is stopped
                    // before the turn passes. The private AddRound effect plays only when every
                    // player has had a turn.
                    StopCoroutine(_playerTurn);
                    if (GManager.IsAllPlayerHasTurn())
                    {
                        yield return StartCoroutine(AddRound());
                    }
                    GManager.NextPlayer();
                    InitPlayerTurn();
                }
            }
        }

        /// <summary>
        /// Ends a trick after a one-second pause. It records the round winner, moves the badge onto
        /// the winner's seat and lets the AI note the turn. It then either gives the whole play
        /// area to the current player (when they could not put or draw) or clears it.
        /// </summary>
        public IEnumerator Validation()
        {   
            yield return new WaitForSeconds(1);

            GManager.SetRoundWinner();
            FirstTurnAnim.transform.SetParent(PlayersTransform[GManager.Winner],false);
            RectTransform rect = FirstTurnAnim.GetComponent<RectTransform>();
            rect.anchoredPosition = InGameViewConfigurator.FirstTurnNotificationPos;
            FirstTurnAnim.SetBool("ShowEffect", true);

            SFXManager.Instance.PlaySound(SFX.RoundWinner);
            yield return new WaitForSeconds(1);
            GManager.RememberTurnAI();

            if (_isPlayerPutFromPlayArea)
            {
                yield return StartCoroutine(TakeCardFromPlayArea());
            }
            else
            {
                yield return StartCoroutine(ClearPlayArea());
            }
        }

        /// <summary>
        /// Clears the play area model, then returns every card object in each seat's area and in
        /// the first-card area to the Other pool. After that it starts the next round and turn.
        /// Clearing each list after pooling keeps the viewers from holding objects the pool may
        /// hand out again.
        /// </summary>
        public IEnumerator ClearPlayArea()
        {
            GManager.PlayAreaModel.ClearPlayArea();


            int length = GManager.PlayAreaViewer.Length;
            for (int i = 0; i < length; i++)
            {
                PlayAreaViewer cardViewer = GManager.PlayAreaViewer[i];
                int cardCount = cardViewer.PlayerAreaCards.Count;
                for (int j = 0; j < cardCount; j++)
                {
                    GameObject cObj = cardViewer.PlayerAreaCards[j];
                    GManager.Factory.AddPool(CardFactoryType.Other, cObj);
                }

                cardViewer.PlayerAreaCards.Clear();
            }

            PlayAreaViewer cardViewer2 = GManager.FirstPlayAreaViewer;
            int cardCount2 = cardViewer2.PlayerAreaCards.Count;
            for (int j = 0; j < cardCount2; j++)
            {
                GameObject cObj = cardViewer2.PlayerAreaCards[j];
                GManager.Factory.AddPool(CardFactoryType.Other, cObj);
            }
            cardViewer2.PlayerAreaCards.Clear();

            GManager.NextRound();
            InitPlayerTurn();
            yield return null;

        }

        /// <summary>
        /// Gives the current player every card in the play area. The card list is read from the
        /// model before any view object is touched. For the owner, the objects are hidden in the
        /// temporary viewer while the Draw animation plays, then pooled, and the hand is rebuilt
        /// from the model. For other seats the objects are pooled at once, and the enemy view grows
        /// by one card per added card.
        /// </summary>
        public IEnumerator TakeCardFromPlayArea()
        {
            List<Card> playAreaCard = GManager.PlayAreaModel.GetAllCard();
            Player p = GManager.PlayerModels[GManager.CurrentTurn];
            

            EnemyCardsViewer enemyCardViewer = null;
            TempCardsViewer tcv = GManager.TempCardView;
            bool isOwner = GManager.IsOwner();

            Animator lastCardAnim = LastCardAnim[GManager.CurrentTurn];
            lastCardAnim.SetBool("ShowEffect", false);

            PlayAreaViewer cardViewer = GManager.FirstPlayAreaViewer;
            int cardCount = cardViewer.PlayerAreaCards.Count;
            for (int j = 0; j < cardCount; j++)
            {
                GameObject cObj = cardViewer.PlayerAreaCards[j];
                if (isOwner)
                {
                    cObj.SetActive(false);
                    tcv.AddCard(cObj);
                }
                else
                {
                    GManager.Factory.AddPool(CardFactoryType.Other, cObj);
                }
            }
            cardViewer.PlayerAreaCards.Clear();

            int length = GManager.PlayAreaViewer.Length;
            for (int i = 0; i < length; i++)
            {
                cardViewer = GManager.PlayAreaViewer[i];
                cardCount = cardViewer.PlayerAreaCards.Count;                
                for (int j = 0; j < cardCount; j++)
                {
                    GameObject cObj = cardViewer.PlayerAreaCards[j];
                    if (isOwner)
                    {
                        cObj.SetActive(false);
                        tcv.AddCard(cObj);
                    }
                    else
                    {
                        GManager.Factory.AddPool(CardFactoryType.Other, cObj);
                    }
                }

                cardViewer.PlayerAreaCards.Clear();
            }

            Animator takeCardFromPlayAreaAnim = _takeCardFromPlayAreaAnim[GManager.CurrentTurn];
            yield return StartCoroutine(_animatioonManager.WaitTriggerAnimationDone(takeCardFromPlayAreaAnim, "Draw", "Idle"));
            

            int tempAreaLength = tcv.Cards.Count;
            for (int i = 0; i < tempAreaLength; i++)
            {
                tcv.Cards[i].SetActive(true);
            }

            if (isOwner)
            {
                GManager.DeattachActionFromOwnerCard();

                int cardCountTempCardView = GManager.TempCardView.Cards.Count;

                for (int i = 0; i < cardCountTempCardView; i++)
                {
                    GameObject cardObject = tcv.RemoveCard(0);
                    GManager.Factory.AddPool(CardFactoryType.Other, cardObject);
                }
            }
            else
            {
               enemyCardViewer = (EnemyCardsViewer)GManager.PlayerCardView[GManager.CurrentTurn];
            }

            // For example, with 5 cards in the play area and 3 in hand, an enemy view is updated
            // with counts 4, 5, 6, 7 and 8.
            foreach (Card c in playAreaCard)
            {
                p.AddCard(c);
                cardCount = GManager.PlayerModels[GManager.CurrentTurn].Cards.Count;
                if (!isOwner)
                {
                    GVManager.AddCardToCurrentEnemy(enemyCardViewer, cardCount);
                }
            }

            if (isOwner)
            {
                HasOwnerPutCard = true;
                GManager.CreateOwnerCardView();
            }
            else
            {
                GManager.RememberOtherPlayerTakeFromPlayAreaAI();
            }

            GManager.DisableViewCurrentPlayer();            
            GManager.NextRound();
            InitPlayerTurn();
            yield return null;
        }

        /// <summary>
        /// Sets _selectedChangeType. An AI seat picks its most common card type after half a
        /// second. The owner gets a panel and the loop waits until ChooseType stores a value or the
        /// turn times out, which leaves -1 for PutCard to replace.
        /// </summary>
        private IEnumerator SelectPlayType(Booster booster)
        {
            if (!GManager.IsOwner())
            {
                yield return new WaitForSeconds(0.5f);
                _selectedChangeType = (int)GManager.PlayerModels[GManager.CurrentTurn].MostCardType();
            }
            else
            {
                _selecTypeImage.sprite = BoosterCardSprite[(int)booster];
                SelectTypePanel.SetActive(true);

                while (_selectedChangeType == -1 && !IsWaitProcessDone)
                {
                    yield return null;
                }

                SelectTypePanel.SetActive(false);
            }            
        }

        /// <summary>
        /// When animation is turned off in settings, the routine finishes at once instead of
        /// showing the panel for 4 seconds.
        /// </summary>
        public IEnumerator ShowBoosterEffect(Booster booster)
        {
            if (SettingManager.Instance.IsAnimationOn())
            {               
                BoosterEffectImage.sprite = BoosterCardSprite[(int)booster];                
                BoosterEffectPanel.SetActive(true);
                SFXManager.Instance.PlaySound(SFX.GeneralBoosterEffect);
                yield return new WaitForSeconds(4);
                BoosterEffectPanel.SetActive(false);
            }
            else
            {
                Debug.Log("animation not play, animation off");
            }
            
        }

        /// <summary>
        /// Swaps the hands of the current player and _selectedExchanged by swapping the two models'
        /// Cards list references, so no cards are copied. After the exchange animation, it clears
        /// both views and rebuilds them from the swapped models, using the owner view for seat 0.
        /// It then updates each player's last-card marker.
        /// </summary>
        private IEnumerator ExchangeCard()
        {
            int currentPlayer = GManager.CurrentTurn;
            List<Card> tempCard = GManager.PlayerModels[currentPlayer].Cards;
            Debug.Log(currentPlayer + ", " + _selectedExchanged);
            GManager.PlayerModels[currentPlayer].Cards = GManager.PlayerModels[_selectedExchanged].Cards;
            GManager.PlayerModels[_selectedExchanged].Cards = tempCard;

            GManager.ExchangeViewManager.OpenExchangePanel(true);
            yield return new WaitForSeconds(1);
            Animator exchangeAnim = GManager.ExchangeViewManager.GetAnimatorExchange(currentPlayer, _selectedExchanged);
            SFXManager.Instance.PlaySound(SFX.Exchange);
            yield return StartCoroutine(_animatioonManager.WaitTriggerAnimationDone(exchangeAnim, "Exchange", "exchange_idle"));
            GVManager.ClearCardView(GManager.PlayerCardView[currentPlayer]);
            GVManager.ClearCardView(GManager.PlayerCardView[_selectedExchanged]);

            if (currentPlayer == 0)
            {
                GManager.CreateOwnerCardView();
            }
            else if(currentPlayer != 0)
            {
                GVManager.CreateEnemyViewCard((EnemyCardsViewer)GManager.PlayerCardView[currentPlayer], GManager.PlayerModels[currentPlayer].Cards.Count);
            }

            if (_selectedExchanged == 0)
            {
                GManager.CreateOwnerCardView();
            }
            else if(_selectedExchanged != 0)
            {
                GVManager.CreateEnemyViewCard((EnemyCardsViewer)GManager.PlayerCardView[_selectedExchanged], GManager.PlayerModels[_selectedExchanged].Cards.Count);
            }

            GManager.ExchangeViewManager.CloseExchangePanel();

            Animator lastCardAnim = LastCardAnim[currentPlayer];
            if (GManager.PlayerModels[currentPlayer].Cards.Count == 1)
            {
                lastCardAnim.SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.LastCard);
            }
            else
            {
                lastCardAnim.SetBool("ShowEffect", false);
            }

            lastCardAnim = LastCardAnim[_selectedExchanged];
            if (GManager.PlayerModels[_selectedExchanged].Cards.Count == 1)
            {
                lastCardAnim.SetBool("ShowEffect", true);
                SFXManager.Instance.PlaySound(SFX.LastCard);
            }
            else
            {
                lastCardAnim.SetBool("ShowEffect", false);
            }
            yield return null;
        }

        /// <summary>
        /// Pools every player's cards, shuffles them and deals them back one at a time, starting
        /// from the current player and wrapping by seat count. For example, 10 cards among 4 seats
        /// with the current turn at 2 go to seats 2,3,0,1,2,3,0,1,2,3, so seats 2 and 3 get 3 cards
        /// and seats 0 and 1 get 2.
        /// </summary>
        private IEnumerator Balance()
        {
            Debug.Log("balance");
            int playerLength = GManager.PlayerModels.Length;
            List<Card> allCardTemp = new List<Card>();
            for (int i = 0; i < playerLength; i++)
            {
                Player currentPlayer = GManager.PlayerModels[i];
                int cardAmount = currentPlayer.Cards.Count;
                // Always taking index 0 while removing it empties the list. The count is read
                // before the loop, so the shrinking list does not cut it short.
                for (int j = 0; j < cardAmount; j++)
                {
                    allCardTemp.Add(currentPlayer.Cards[0]);
                    currentPlayer.Cards.RemoveAt(0);
                }
                GVManager.ClearCardView(GManager.PlayerCardView[i]);
            }
            allCardTemp = CardGameUtil.Shuffle<Card>(allCardTemp);

            SFXManager.Instance.PlaySound(SFX.Balance);
            yield return StartCoroutine(_animatioonManager.WaitAnimationDone(_balanceAnimation, "balance_idle"));

            int initDeploy = GManager.CurrentTurn;
            while (allCardTemp.Count != 0)
            {
                Card card = allCardTemp[0];
                allCardTemp.RemoveAt(0);
                Player currentPlayer = GManager.PlayerModels[initDeploy];
                currentPlayer.AddCard(card);
                initDeploy++;
                initDeploy %= playerLength;
            }

            for (int i = 0; i < playerLength; i++)
            {
                if (i == 0)
                {
                    GManager.CreateOwnerCardView();                    
                }
                else
                {
                    GVManager.CreateEnemyViewCard((EnemyCardsViewer)GManager.PlayerCardView[i], GManager.PlayerModels[i].Cards.Count);
                }

                int cardCount = GManager.PlayerModels[i].Cards.Count;
                Animator lastCardAnim = LastCardAnim[i];
                if (cardCount == 1)
                {
                    lastCardAnim.SetBool("ShowEffect", true);
                    SFXManager.Instance.PlaySound(SFX.LastCard);
                }
                else
                {
                    lastCardAnim.SetBool("ShowEffect", false);
                }

            }
            Debug.Log("balance done");
        }

        /// <summary>
        /// Waits two seconds so the last card can be seen, then shows the game winner.
        /// </summary>
        private IEnumerator Finish()
        {
            yield return new WaitForSeconds(2);
            GManager.ShowGameWinner();            
        }

        /// <summary>
        /// Shows the exchange target panel and waits until ChooseExchange sets a seat or the turn
        /// times out. The -1 fallback is handled in PutCard.
        /// </summary>
        private IEnumerator SelectExchange()
        {
            GManager.ExchangeViewManager.OpenExchangePanel(false);

            while(_selectedExchanged == -1 && !IsWaitProcessDone)
            {
                yield return null;
            }            
        }

        private IEnumerator WildCard()
        {
            Debug.Log("play wild card");
            _wildCardEffect.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            _wildCardEffect.SetActive(false);
        }

        private IEnumerator AddRound()
        {
            Debug.Log("addround");
            _addRoundEffect.SetActive(true);
            yield return new WaitForSeconds(1);
            _addRoundEffect.SetActive(false);
        }

        /// <summary>
        /// UI callback for the play-type panel. The int is later cast to CardType, so it must be a
        /// valid CardType value.
        /// </summary>
        public void ChooseType(int type)
        {
            _selectedChangeType = type;
        }
        /// <summary>
        /// UI callback for the exchange panel. It takes a seat index into PlayerModels.
        /// </summary>
        public void ChooseExchange(int indexPlayer)
        {
            _selectedExchanged = indexPlayer;
        }
    }
}
