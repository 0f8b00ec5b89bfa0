/*
 * Runs a four-seat single-player card game in which seat 0 is the local player and seats 1 to 3
 * are bots driven by AIController. InitModel builds the players, deck and play area, InitView
 * reads those models, and InitPlayerCard deals a hand and then reorders the rest of the deck.
 * During play, GameFlow (Flow) polls the turn and round queries here, and PutCard or
 * DrawCardFromDeck raise flags on Flow that it reads back. CurrentTurn, Direction,
 * NumberPlayerHasTurn and _additionalRound carry turn order between calls. The end of the class
 * handles chat display, interstitial ads and leaving the scene.
 */
using UnityEngine;
using System.Collections;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using Cangkulan.Controller;
using LansaRen.Cangkulan.Controller.HttpRequest;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

namespace LansaRen.Cangkulan.Controller
{
  public class GameManager : MonoBehaviour
  {
    public Player[] PlayerModels;
    public Deck DeckModel;
    public PlayArea PlayAreaModel;
    public ChatLibrary Library;
    public PlayerViewer[] PlayerView;
    public CardsViewer[] PlayerCardView;
    public TimeViewer[] PlayerTimeView;
    public DeckViewer DeckView;
    public CardFactory Factory;
    public PlayAreaViewer[] PlayAreaViewer;
    public PlayAreaViewer FirstPlayAreaViewer;
    public PlayerGlowViewer[] PlayerGlowViewer;
    public ChatViewer PlayerChatView;
    public TempCardsViewer TempCardView;
    public GameObject DrawButton;
    public ExchangeViewer ExchangeViewManager;

    [SerializeField]
    private GameObject _warningLeaveGameNotification;
    [SerializeField]
    private GameResultSingleplayerViewer _gameResultSinglePlayerView;
    public PutCardController[] PutCardPlayerController;
    public GameViewManager GVManager;
    public GameFlow Flow;
    /// <summary>
    /// Either 1 or -1. NextPlayer adds it to CurrentTurn, and ChangeDirection flips its sign.
    /// </summary>
    public int Direction = 1;
    /// <summary>
    /// A pending reversal that NextRound applies once and then clears, so the direction changes
    /// only between rounds.
    /// </summary>
    public bool IsChangeDirection;
    public bool IsPlayHighestCard;
    /// <summary>
    /// The seat index returned by PlayArea.GetWinner. NextRound uses it as the first turn of the
    /// next round.
    /// </summary>
    public int Winner;
    public int AmounStartCard;
    public int MaxCardOnOwnerHand;
    public int SelectedCardIndex;
    public int Round;
    public int CurrentTurn;
    public int IndexPutCard;
    /// <summary>
    /// Counts the turns taken in the current lap. NextPlayer wraps it to 0 at PlayerModels.Length,
    /// and IsAllPlayerHasTurn compares it with Length - 1.
    /// </summary>
    public int NumberPlayerHasTurn;

    public CardType LastOpenCardTypeOwner;

    public ChatManager CManager;
    public EmoticonManager EmotManagar;
    public QuickChatManager QuickChatManager;

    /// <summary>
    /// Extra rounds queued by AddRound and used up one at a time by IsRoundOver.
    /// </summary>
    private int _additionalRound;
    /// <summary>
    /// Per-hand count of non-booster cards, indexed by (int)card.Type. InitPlayerCard resets it on
    /// every call, so it covers only the hand being dealt.
    /// </summary>
    private int[] counterType;
    [SerializeField]
    private Transform _backgroundHolder;
    [SerializeField]
    private SleeveViewer _sleeveViewer;

    private NetworkController _networkControllerClient;

    //ads
    private bool _isAdLoaded;
    private bool _isRestartGame;
    // Static so that a game dealt again by PlayAgain (a reload, already disconnected) still
    // reconnects on leaving; cleared once used.
    private static bool _hasConnected;

    [SerializeField]
    private Texture2D[] _profilePictures;

    /// <summary>
    /// Leaving any open connection on entering this scene is recorded in _hasConnected, so
    /// DoLeaveSinglePlayerAction can reconnect later. The chat, emoticon and quick-chat managers
    /// are wired to show messages locally instead of sending them anywhere.
    /// </summary>
    private void Awake()
    {
      _networkControllerClient = NetworkController.Instance;
      if ( _networkControllerClient.State != NetworkController.NetworkState.Disconnected )
      {
        _hasConnected = true;
        _networkControllerClient.Disconnect();
      }
      IsPlayHighestCard = true;
      SelectedCardIndex = -1;
      Library = ChatLibrary.Instance;
      CManager.SendChatAction = SendChat;
      EmotManagar.SendEmoticonAction = SendEmot;
      QuickChatManager.SendQuickChatAction = SendQuickChat;
      counterType = new int[4];
    }

    // Use this for initialization
    void Start()
    {
      GoogleMobileAd.SetInterstisialsUnitID( "YOUR_INTERSTITIAL_UNIT_ID_1", "YOUR_INTERSTITIAL_UNIT_ID_2", string.Empty );
      GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
      GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
      GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
      GoogleMobileAd.LoadInterstitialAd();

      if ( BGMManager.Instance != null )
      {
        BGMManager.Instance.PlaySound( BGM.InGame );
      }
    }

    /// <summary>
    /// The ad events are static, so they keep their handlers after this object is gone. Removing
    /// the handlers here stops a later ad callback from reloading scenes through a disabled
    /// manager.
    /// </summary>
    void OnDisable()
    {
      GoogleMobileAd.OnInterstitialLoaded -= OnInterstitialLoaded;
      GoogleMobileAd.OnInterstitialFailedLoading -= OnInterstitialFailedLoading;
      GoogleMobileAd.OnInterstitialClosed -= OnInterstitialClosed;
    }

    /// <summary>
    /// The order matters. The players, deck and play area must exist before InitView,
    /// InitPlayerCard or any turn query reads them.
    /// </summary>
    public void InitModel()
    {
      InitPlayer();
      InitDeck();
      InitPlayArea();

      ChooseFirstTurn();      
    }

    private void InitPlayer()
    {
      _profilePictures[0] = MyData.Instance.ProfilePicture;
      PlayerModels = new Player[4];      
      PlayerModels[0] = new Player( MyData.Instance.Name, MyData.Instance.Level, MyData.Instance.Gem, _profilePictures[0], false );
      PlayerModels[1] = new Player( "Bot1", 999, 9999, null, true );
      PlayerModels[2] = new Player( "Bot2", 999, 9999, null, true );
      PlayerModels[3] = new Player( "Bot3", 999, 9999, null, true );

      ExchangeViewManager.SetPicture( _profilePictures );
    }

    /// <summary>
    /// Booster counts come from the selected table background. If that background is missing, the
    /// deck falls back to one booster of each kind.
    /// </summary>
    private void InitDeck()
    {
      BackgroundItem background = ShopItemManager.Instance.GetBackgroundById( (int)MyData.Instance.SelectedTable );
      if ( background != null )
      {
        DeckModel = new Deck( background.WildBoosterAmount, background.AddRoundBoosterAmount,
          background.ExchangeBoosterAmount, background.BalanceBoosterAmount );
      }
      else
      {
        DeckModel = new Deck( 1, 1, 1, 1 );
      }
    }

    private void InitPlayArea()
    {
      PlayAreaModel = new PlayArea();
    }

    /// <summary>
    /// First the hand is dealt. A non-booster card whose type already has more than 10 in this hand
    /// is put back and another drawn, but the card dealt is the one drawn after the accepted card
    /// is returned. Then the remaining deck is rebuilt into a queue that limits runs of the same
    /// type.
    /// </summary>
    public void InitPlayerCard( int player )
    {
      int temp = -1;
      Card card;

      int lengthCounterType = counterType.Length;
      for ( int i = 0; i < lengthCounterType; i++ )
      {
        counterType[i] = 0;
      }

      for ( int j = 0; j < AmounStartCard; j++ )
      {        
        card = DeckModel.GetCardFromDeck();
        temp = (int)card.Type;
        // Boosters skip the per-type limit, so only plain cards are capped.
        while ( card.IsBooster == false && counterType[temp] > 10 )
        {
          DeckModel.AddCard( card );
          card = DeckModel.GetCardFromDeck();
          temp = (int)card.Type;
        }
        DeckModel.AddCard( card );

        card = DeckModel.GetCardFromDeck();
        temp = (int)card.Type;
        if ( card.IsBooster == false )
        {
          counterType[temp]++;
        }

        if ( card != null )
        {
          AddCardToPlayer( player, card );
        }
        else
        {
          Debug.LogWarning( "deck sudah kosong" );
        }
      }

      // The action detach always targets the owner's view (seat 0), whichever seat is being dealt.
      PlayerCardsViewer view = (PlayerCardsViewer)PlayerCardView[0];
      GVManager.DeattachActionFromCard( view );
      int counterJack = -1;

      int deckCount = DeckModel.GameDeck.Count;

      int amountSameCard = -1;
      temp = -1;

      Queue<Card> queue = new Queue<Card>();
      // Each pass moves one card into the new queue. A type change starts a new run with
      // counterJack = 1. Within a run, the limit is 3 cards if the player holds 7 or fewer of that
      // type and 2 otherwise. For example, holding 8 gives 13 - 8 = 5, which is below 6, so the
      // limit is 2.
      for ( int i = 0; i < deckCount; i++ )
      {
        card = DeckModel.GetCardFromDeck();

        // A booster breaks a run. temp takes the booster's type, so a following card of that type
        // is counted against the old run state.
        if ( card.IsBooster )
        {
          queue.Enqueue( card );
          temp = (int)card.Type;
          continue;
        }
        else if ( temp != (int)card.Type )
        {
          temp = (int)card.Type;
          if ( (13 - counterType[temp]) >= 6 )
          {
            amountSameCard = 3;
          }
          else
          {
            amountSameCard = 2;
          }
          counterJack = 1;
          queue.Enqueue( card );
          continue;
        }
        else if ( counterJack < amountSameCard )
        {
          queue.Enqueue( card );

          counterJack++;
          continue;
        }
        else if ( DeckModel.IsDifferentTypeExist( (CardType)temp ) )
        {
          do
          {
            DeckModel.AddCard( card );
            card = DeckModel.GetCardFromDeck();
          } while ( (int)card.Type == temp );
          temp = (int)card.Type;

          if ( card.IsBooster == false )
          {
            if ( (13 - counterType[temp]) >= 6 )
            {
              amountSameCard = 3;
            }
            else
            {
              amountSameCard = 2;
            }
          }
          counterJack = 1;
          queue.Enqueue( card );
          continue;
        }
        else
        {
          queue.Enqueue( card );
          deckCount = DeckModel.GameDeck.Count;
          for ( int j = 0; j < deckCount; j++ )
          {
            card = DeckModel.GetCardFromDeck();
            queue.Enqueue( card );
          }
          break;
        }
      }
      // The rebuilt queue replaces the deck. Later draws follow this order.
      DeckModel.GameDeck = queue;
    }

    /// <summary>
    /// A missing background or sleeve falls back to id -1 and logs an error. The background prefab
    /// is parented with worldPositionStays false, so it takes the holder's local layout. The
    /// per-seat views are then filled from PlayerModels, so InitModel must run first.
    /// </summary>
    public void InitView()
    {
      int defaultIndex = -1;

      Debug.Log( "set background" );
      BackgroundItem background = ShopItemManager.Instance.GetBackgroundById( (int)MyData.Instance.SelectedTable );
      if ( background == null )
      {
        background = ShopItemManager.Instance.GetBackgroundById( defaultIndex );
        Debug.LogError( "bg null, not defined " + MyData.Instance.SelectedTable );
      }
      GameObject bgObject = Instantiate( background.BackgroundPrefab );
      bgObject.transform.SetParent( _backgroundHolder, false );

      Debug.Log( "set sleeve" );
      SleeveCardItem sleeve = ShopItemManager.Instance.GetCardSleeveById( (int)MyData.Instance.SelectedSleeve );
      if ( sleeve == null )
      {
        sleeve = ShopItemManager.Instance.GetCardSleeveById( defaultIndex );
        Debug.LogError( "sleeve null, not defined " + MyData.Instance.SelectedSleeve );
      }
      Factory.SleeveCard = sleeve.SleevePicture;
      _sleeveViewer.UpdateSleeve( Factory.SleeveCard );

      for ( int i = 0; i < PlayerView.Length; i++ )
      {
        PlayerView[i].UpdateView( PlayerModels[i] );
        PlayerTimeView[i].DisableTimer();
        PlayerGlowViewer[i].DeactiveGlow();
      }
      DrawButton.SetActive( false );
    }

    private void ChooseFirstTurn()
    {
      CurrentTurn = 0;
    }

    /// <summary>
    /// Draws until a non-booster card that is not Jack, Queen, King or A turns up. Each rejected
    /// card goes back to the deck. The accepted card opens the play area and sets its starting
    /// state.
    /// </summary>
    public void OpenFirstCard()
    {
      Card card;

      do
      {
        card = DeckModel.GetCardFromDeck();
        if ( card.IsBooster == true || card.Number == CardNumber.Jack ||
          card.Number == CardNumber.Queen || card.Number == CardNumber.King ||
          card.Number == CardNumber.A )
        {
          DeckModel.AddCard( card );
        }
        else
        {
          break;
        }
      } while ( (card.IsBooster == true || card.Number == CardNumber.Jack ||
          card.Number == CardNumber.Queen || card.Number == CardNumber.King ||
          card.Number == CardNumber.A) );

      PlayAreaModel.SetFirstPlayDeck( card );

      GameObject cardObject = Factory.InstansiateCard( CardFactoryType.Other, card );
      FirstPlayAreaViewer.SetPlayerArea( cardObject );
      SFXManager.Instance.PlaySound( SFX.CardDown );
    }

    /// <summary>
    /// The owner's card is created face up at the slot index returned by Player.AddCard. For bots,
    /// a closed card object is added for each of the first 7 cards, and the 7th also switches the
    /// view to its full layout. After that, only the count text changes, so a bot's hand never
    /// shows more than 7 card objects.
    /// </summary>
    public void AddCardToPlayer( int indexPlayer, Card card )
    {      
      int indexView = PlayerModels[indexPlayer].AddCard( card );
      GameObject cardObject;
      bool isOwner = indexPlayer == 0;
      if ( isOwner )
      {
        cardObject = Factory.InstansiateCard( CardFactoryType.Player, card );
        PlayerCardsViewer viewPlayer = (PlayerCardsViewer)PlayerCardView[indexPlayer];        

        viewPlayer.AddCard( indexView, cardObject );
      }
      else
      {
        EnemyCardsViewer viewEnemy = (EnemyCardsViewer)PlayerCardView[indexPlayer];
        int amountCard = PlayerModels[indexPlayer].Cards.Count;
        if ( amountCard > 7 )
        {
          viewEnemy.UpdateText( amountCard );
        }
        else if ( amountCard == 7 )
        {
          cardObject = Factory.InstansiateCloseCard();
          viewEnemy.AddCard( cardObject );
          viewEnemy.UpdateViewEqualMaxCard();
        }
        else
        {
          cardObject = Factory.InstansiateCloseCard();
          viewEnemy.AddCard( cardObject );
        }
      }
    }

    /// <summary>
    /// The winner is the player whose turn it is when the game ends. Ranks follow seat order from
    /// that player and wrap around. For example, with 4 players and CurrentTurn 2, ranks 0 to 3
    /// show seats 2, 3, 0 and 1.
    /// </summary>
    public void ShowGameWinner()
    {
      if ( CManager != null )
      {
        CManager.CloseChatWindow();
      }
      if ( _warningLeaveGameNotification != null )
      {
        _warningLeaveGameNotification.SetActive( false );
      }
      _gameResultSinglePlayerView.SetWinnerGameText( PlayerModels[CurrentTurn].Name + " Menang" );
      int index = CurrentTurn;
      for ( int i = 0; i < PlayerModels.Length; i++ )
      {
        _gameResultSinglePlayerView.UpdateRangkingView( i, PlayerModels[index] );
        index++;
        if ( index == PlayerModels.Length )
        {
          index = 0;
        }
      }
      _gameResultSinglePlayerView.ShowPanel();

      if ( CurrentTurn == 0 )
      {
        SFXManager.Instance.PlaySound( SFX.Win );
        CangkulanAnalytics.SendGameResultWinAnalytics();
      }
      else
      {
        SFXManager.Instance.PlaySound( SFX.Lose );
        CangkulanAnalytics.SendGameResultLoseAnalytics();
      }
    }

    /// <summary>
    /// The type index is -1 when the play area is empty. Otherwise it is the current play type,
    /// which GVManager uses to decide which cards get the PutCard action.
    /// </summary>
    public void AttachActionToCard()
    {
      PlayerCardsViewer viewCards = (PlayerCardsViewer)PlayerCardView[CurrentTurn];
      Player player = PlayerModels[CurrentTurn];
      bool isEmpty = PlayAreaModel.IsPlayAreaEmpty();
      int indexType;
      if ( isEmpty )
      {
        indexType = -1;
      }
      else
      {
        indexType = (int)PlayAreaModel.CurrentPlayType;
      }

      GVManager.AttachActionToCard( player.Cards, viewCards, indexType, PutCard );      
    }

    public void SetActiveDeck( bool status )
    {
      GameObject deckObject;
      for ( int i = 0; i < DeckView.CardDeck.Length; i++ )
      {
        deckObject = DeckView.CardDeck[i];
        Button button = deckObject.GetComponent<Button>();
        button.interactable = status;
      }
    }

    /// <summary>
    /// Callback given to GVManager for card taps and used by the auto-put path. It only records the
    /// choice. Flow acts on HasPutCard on its own schedule, and HasOwnerPutCard marks that seat 0
    /// made the play.
    /// </summary>
    public void PutCard( int indexCard )
    {
      IndexPutCard = indexCard;
      Flow.HasPutCard = true;
      if ( IsOwner() )
      {
        Flow.HasOwnerPutCard = true;
      }
      SFXManager.Instance.PlaySound( SFX.Swipe );
    }

    /// <summary>
    /// Picks an index for the current seat. On an empty play area any card qualifies. Otherwise
    /// only cards of the current play type or boosters qualify. Random.Range with int bounds
    /// excludes the upper bound, so the index stays inside the list.
    /// </summary>
    public void PutRandomCard()
    {
      int current = CurrentTurn;
      List<int> availableCards = new List<int>();
      List<Card> cards = PlayerModels[current].Cards;
      Card dummyCard;
      int amount = cards.Count;
      string allCard = string.Empty;
      int i;
      if ( PlayAreaModel.IsPlayAreaEmpty() )
      {
        IndexPutCard = UnityEngine.Random.Range( 0, amount );
      }
      else
      {
        for ( i = 0; i < amount; i++ )
        {
          dummyCard = cards[i];
          allCard += "(" + dummyCard.Number + ", " + dummyCard.Type + "), ";
          if ( dummyCard.Type == PlayAreaModel.CurrentPlayType || dummyCard.IsBooster == true )
          {
            availableCards.Add( i );
          }
        }
        int availableAmount = availableCards.Count;
        IndexPutCard = availableCards[UnityEngine.Random.Range( 0, availableAmount )];
      }
    }

    /// <summary>
    /// Hides the button at once so a second tap cannot queue another draw before Flow handles
    /// IsDrawCard.
    /// </summary>
    public void DrawCardFromDeck()
    {
      DrawButton.SetActive( false );
      Flow.IsDrawCard = true;
    }

    public bool IsGameDone()
    {
      return PlayerModels[CurrentTurn].Cards.Count == 0;
    }

    public bool CanCurrentPlayerDrawCardFromDeck()
    {
      int count = DeckModel.GameDeck.Count;
      return (count != 0);
    }

    /// <summary>
    /// An empty play area accepts any card. Otherwise the current player needs at least one card of
    /// the play type or a booster, and the check stops at the first one found.
    /// </summary>
    public bool CanCurrentPlayerPutCard()
    {
      if ( PlayAreaModel.IsPlayAreaEmpty() )
      {
        return true;
      }

      Player player = PlayerModels[CurrentTurn];
      foreach ( Card c in player.Cards )
      {
        if ( PlayAreaModel.CurrentPlayType == c.Type || c.IsBooster == true )
        {
          return true;
        }
      }
      return false;
    }

    public bool IsOwner()
    {
      return (CurrentTurn == 0);
    }

    public void UpdateCurrentTimer( float current, float duration )
    {
      TimeViewer timeView = PlayerTimeView[CurrentTurn];
      timeView.UpdateView( current, duration );
    }

    public void DisableViewCurrentPlayer()
    {
      PlayerGlowViewer glow = PlayerGlowViewer[CurrentTurn];
      glow.DeactiveGlow();

      TimeViewer timeView = PlayerTimeView[CurrentTurn];
      timeView.DisableTimer();
    }

    public void ActiveGlowCurrentPlayer()
    {
      PlayerGlowViewer glow = PlayerGlowViewer[CurrentTurn];
      glow.ActiveGlow();
    }

    /// <summary>
    /// With 4 players the lap is complete once NumberPlayerHasTurn reaches 3. A queued extra round
    /// then adds to Round and returns false. NextPlayer wraps the counter 4 to 0, so three more
    /// turns are needed before this can return true again.
    /// </summary>
    public bool IsRoundOver()
    {  
      if (IsAllPlayerHasTurn() == false )
      {
        return false;
      }
      if ( _additionalRound > 0 )
      {
        Debug.Log( "next additional round" );
        _additionalRound--;
        Round++;
        return false;
      }
      return true;
    }

    public bool IsAllPlayerHasTurn()
    {
      return ( NumberPlayerHasTurn == PlayerModels.Length - 1 ); 
    }

    /// <summary>
    /// Advances the seat by Direction and wraps at both ends. For example, CurrentTurn 0 with
    /// Direction -1 becomes -1 and wraps to 3, and CurrentTurn 3 with Direction 1 wraps to 0.
    /// </summary>
    public void NextPlayer()
    {
      NumberPlayerHasTurn++;
      if ( NumberPlayerHasTurn == PlayerModels.Length )
      {
        NumberPlayerHasTurn = 0;
      }

      CurrentTurn += Direction;
      if ( CurrentTurn >= PlayerModels.Length )
      {
        CurrentTurn = 0;
      }
      else if ( CurrentTurn < 0 )
      {
        CurrentTurn = PlayerModels.Length - 1;
      }
    }

    public void ChangeDirection()
    {
      Direction = Direction * -1;
    }

    /// <summary>
    /// Starts the next lap from the round winner. This clears any unused extra rounds and applies a
    /// pending direction change.
    /// </summary>
    public void NextRound()
    {
      NumberPlayerHasTurn = 0;
      Round++;
      CurrentTurn = Winner;
      _additionalRound = 0;
      if ( IsChangeDirection == true )
      {
        Debug.Log( "change direction" );
        ChangeDirection();
        IsChangeDirection = false;
      }
    }

    public void SetRoundWinner()
    {
      Winner = PlayAreaModel.GetWinner();
    }

    public bool IsDeckOut()
    {
      int amount = DeckModel.GameDeck.Count;
      return (amount == 0);
    }

    /// <summary>
    /// Rebuilds the owner's hand in grouped form, with typeNotGroup left spread out. It passes
    /// itself as a callback so GVManager can regroup around another type, and passes
    /// HasOwnerPutCard along with it.
    /// </summary>
    public void CreateViewGroupingCard( int typeNotGroup )
    {
      bool isEmpty = PlayAreaModel.IsPlayAreaEmpty();
      int indexType;
      List<Card> cards = PlayerModels[0].Cards;
      PlayerCardsViewer view = (PlayerCardsViewer)PlayerCardView[0];

      if ( isEmpty )
      {
        indexType = -1;
      }
      else
      {
        indexType = (int)PlayAreaModel.CurrentPlayType;
      }
      GVManager.CreateViewGroupingCard( view, cards, typeNotGroup );
      GVManager.AttachActionToGroupingCard( cards, view, indexType, typeNotGroup, PutCard, CreateViewGroupingCard, Flow.HasOwnerPutCard );
    }

    public void CreateViewNormalCard()
    {
      List<Card> cards = PlayerModels[0].Cards;
      PlayerCardsViewer view = (PlayerCardsViewer)PlayerCardView[0];

      GVManager.CreateViewNormalCard( view, cards );
    }

    /// <summary>
    /// Grouping is used only when the owner holds more than MaxCardOnOwnerHand cards. The type left
    /// ungrouped is the current play type. If the owner has none of that type, it is the next type
    /// found by FindNextGroupingIndex, or the first card's type when that search returns -1.
    /// </summary>
    public void CreateOwnerCardView()
    {
      int amountCards = PlayerModels[0].Cards.Count;      
      if ( amountCards > MaxCardOnOwnerHand )
      {
        PlayerCardsViewer viewCards = (PlayerCardsViewer)PlayerCardView[0];
        SFXManager.Instance.PlaySound( SFX.OpenCompile );
        GVManager.LastNotGroupingIndex = (int)PlayAreaModel.CurrentPlayType;
        Debug.Log( "last not grouping index " + GVManager.LastNotGroupingIndex );
        if (PlayerModels[0].CountCardType((CardType)GVManager.LastNotGroupingIndex) == 0)
        {          
          GVManager.LastNotGroupingIndex = GVManager.FindNextGroupingIndex( viewCards, GVManager.LastNotGroupingIndex );
          if (GVManager.LastNotGroupingIndex == -1)
          {
            GVManager.LastNotGroupingIndex = (int)PlayerModels[0].Cards[0].Type;
          }
          Debug.Log( "change last not grouping index to " + GVManager.LastNotGroupingIndex );
        }
        CreateViewGroupingCard( GVManager.LastNotGroupingIndex );
      }
      else
      {
        CreateViewNormalCard();
      }
    }

    /// <summary>
    /// Converts a hand index into the index of its view slot while grouping is on. Each change of
    /// type opens one slot, and every card of the ungrouped type or booster gets its own slot. Example: types
    /// [0,0,1,1,1] with ungrouped type 1 and indexCardOnHands 4 gives 3.
    /// </summary>
    public int GetIndexView( int indexCardOnHands )
    {
      List<Card> gameCards = PlayerModels[0].Cards;
      int indexView = 0;

      int temp = -1;

      Card card;
      for ( int i = 0; i < indexCardOnHands; i++ )
      {
        card = gameCards[i];
        // Cards of the ungrouped type and boosters always advance the slot, even when the previous
        // card had the same type.
        if ( (int)card.Type != temp || (int)card.Type == GVManager.LastNotGroupingIndex || card.IsBooster )
        {
          temp = (int)card.Type;
          indexView++;
        }
      }
      return indexView;
    }

    /// <summary>
    /// Lifts the chosen card to y = 20 in its view. SetSelectedCardPositionDown returns it to 0. In
    /// the grouped layout, the hand index is mapped to a view slot through GetIndexView.
    /// </summary>
    public void MoveSelectedCardPositionUp( int indexCard )
    {
      float posY = 20f;

      PlayerCardsViewer view = (PlayerCardsViewer)PlayerCardView[0];
      int index;
      if ( view.IsGrouping )
      {
        index = GetIndexView( indexCard );
      }
      else
      {
        index = indexCard;
      }

      GameObject card = view.Cards[index];
      RectTransform rect = card.GetComponent<RectTransform>();
      Vector2 position = new Vector2( rect.anchoredPosition.x, posY );
      rect.anchoredPosition = position;
    }

    public void SetSelectedCardPositionDown( int indexCard )
    {
      PlayerCardsViewer view = (PlayerCardsViewer)PlayerCardView[0];
      int index;
      if ( view.IsGrouping )
      {
        index = GetIndexView( indexCard );
      }
      else
      {
        index = indexCard;
      }

      GameObject card = view.Cards[index];
      RectTransform rect = card.GetComponent<RectTransform>();
      Vector2 position = new Vector2( rect.anchoredPosition.x, 0f );
      rect.anchoredPosition = position;
    }

    public void DeattachActionFromOwnerCard()
    {
      GVManager.DeattachActionFromCard( (PlayerCardsViewer)PlayerCardView[0] );
    }

    public void SetPlayType( CardType type )
    {
      PlayAreaModel.CurrentPlayType = type;
    }

    /// <summary>
    /// Sends each seat's card count to the exchange panel, with the panel index matching the seat
    /// index.
    /// </summary>
    public void SetCardAmountExchangePanel()
    {
      int amountPlayer = PlayerModels.Length;
      int amountCart;
      for ( int i = 0; i < amountPlayer; i++ )
      {
        amountCart = PlayerModels[i].Cards.Count;
        ExchangeViewManager.SetValueCardAmountExchangePanel( i, amountCart );
      }
    }

    /// <summary>
    /// Each bot other than the current player records the current play type. Seat 0 is skipped
    /// because it is not an AIController, and the cast assumes every other seat is one. The next
    /// two methods use the same filter.
    /// </summary>
    public void RememberDrawCardTypeAI()
    {
      for ( int i = 0; i < PutCardPlayerController.Length; i++ )
      {
        if ( i != 0 && i != CurrentTurn )
        {
          AIController aiController = (AIController)PutCardPlayerController[i];
          aiController.RememberThreeLastDrawCard( (int)PlayAreaModel.CurrentPlayType );
        }
      }
    }
    public void RememberSpecialCardTypeAI()
    {
      for ( int i = 0; i < PutCardPlayerController.Length; i++ )
      {
        if ( i != 0 && i != CurrentTurn )
        {
          AIController aiController = (AIController)PutCardPlayerController[i];
          aiController.RememberThreeLastSpecialCard( (int)PlayAreaModel.CurrentPlayType );
        }
      }
    }

    public void RememberOtherPlayerTakeFromPlayAreaAI()
    {
      for ( int i = 0; i < PutCardPlayerController.Length; i++ )
      {
        if ( i != 0 && i != CurrentTurn )
        {
          AIController aiController = (AIController)PutCardPlayerController[i];
          aiController.RememberThreeLastOtherPlayerTakeFromPlayArea( (int)PlayAreaModel.CurrentPlayType );
        }
      }
    }
    /// <summary>
    /// Unlike the methods above, this one includes the bot whose turn it is.
    /// </summary>
    public void RememberTurnAI()
    {
      for ( int i = 0; i < PutCardPlayerController.Length; i++ )
      {
        if ( i != 0 )
        {
          AIController aiController = (AIController)PutCardPlayerController[i];
          aiController.RememberTurn();
        }
      }
    }

    /// <summary>
    /// Returns a random type index from 0 to 3, since the int overload of Random.Range excludes 4.
    /// </summary>
    public int SelectTypeTransformBoosterAI()
    {
      AIController aiController = (AIController)PutCardPlayerController[CurrentTurn];
      return UnityEngine.Random.Range( 0, 4 );
    }

    /// <summary>
    /// The number returned depends on the bot's transform flags: Jack first, then Queen, then a
    /// default.
    /// </summary>
    public int SelectNumberTransformJokerAI()
    {
      AIController aiController = (AIController)PutCardPlayerController[CurrentTurn];
      if ( aiController.IsTransformJokerToJack )
      {
        return 9;
      }
      else if ( aiController.IsTransformJokerToQueen )
      {
        return 10;
      }
      else
      {
        return 12;
      }
    }

    /// <summary>
    /// Skips the current seat and keeps the first seat with the lowest count, so ties go to the
    /// lower index. For example, counts [5,3,3,7] with CurrentTurn 0 give 1.
    /// </summary>
    public int FindPlayerWithLowestCardAmountExceptMe()
    {
      int playerAmount = PlayerModels.Length;
      int index = -1;
      int amountCardCurrentMinimum = 0;
      int amountCardPlayer = 0;
      for ( int i = 0; i < playerAmount; i++ )
      {
        if ( CurrentTurn != i )
        {
          amountCardPlayer = PlayerModels[i].Cards.Count;
          if ( index == -1 )
          {
            index = i;
            amountCardCurrentMinimum = amountCardPlayer;
          }
          else if ( amountCardCurrentMinimum > amountCardPlayer )
          {
            index = i;
            amountCardCurrentMinimum = amountCardPlayer;
          }
        }
      }
      return index;
    }

    /// <summary>
    /// Queued rounds are used up by IsRoundOver after a full lap.
    /// </summary>
    public void AddRound()
    {
      _additionalRound++;
    }

    public void AutoPutCardCurrentPlayer()
    {
        PutCardPlayerController[CurrentTurn].AutoPutCard();
    }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so disabling the manager stops any message still
    /// on screen. SendEmot and SendQuickChat below do the same with library entries.
    /// </summary>
    public void SendChat( string message )
    {
      StartCoroutine ( PlayerChatView.ShowChat ( message ) );
    }

    public void SendEmot( int index )
    {
      StartCoroutine ( PlayerChatView.ShowChat ( Library.EmotCodes[ index ].Emoticon ) );
    }

    public void SendQuickChat( int index )
    {
      StartCoroutine ( PlayerChatView.ShowChat ( Library.QuickChatCodes[ index ].QuickChat ) );
    }

    public void OpenSettingWindow()
    {
      SettingManager.Instance.OpenWindow();
    }

    public void ExitGame()
    {
      _warningLeaveGameNotification.SetActive( true );
      CangkulanAnalytics.SendCurrentScreenAnalytics( "ExitSinglePlayerScreen" );
    }

    public void CancelExitGame()
    {
      _warningLeaveGameNotification.SetActive( false );
      CangkulanAnalytics.SendCurrentScreenAnalytics( "SinglePlayerScreen" );
    }

    public void AcceptExitGame()
    {
      DoLeaveSinglePlayerAction();
    }

    public void OpenInstructionWindow()
    {
      InstructionManager.Instance.OpenInstructionWindow();
    }

    /// <summary>
    /// When an ad is ready, the reload waits for OnInterstitialClosed, and _isRestartGame tells
    /// that handler to reload this scene. Without an ad, the scene reloads at once.
    /// </summary>
    public void PlayAgain()
    {      
      if ( _isAdLoaded )
      {
        Debug.Log( "show ad play again" );
        GoogleMobileAd.ShowInterstitialAd();
        _isRestartGame = true;
      }
      else
      {        
        Application.LoadLevel( "SinglePlayer" );
      }
    }

    /// <summary>
    /// Sets _isRestartGame to false so that closing the ad leads to leaving the scene instead of
    /// restarting it.
    /// </summary>
    public void ExitEndGame()
    {
      if ( _isAdLoaded )
      {
        Debug.Log( "show ad exit end game" );
        GoogleMobileAd.ShowInterstitialAd();
        _isRestartGame = false;
      }
      else
      {
        DoLeaveSinglePlayerAction();
      }
    }

    /// <summary>
    /// If a connection was dropped on entering single player, the current session reconnects
    /// instead of loading the main menu. The flag is cleared so this happens only once.
    /// </summary>
    private void DoLeaveSinglePlayerAction()
    {
      if ( _hasConnected )
      {
        _hasConnected = false;
        LoginManager.Instance.ConnectCurrentSession();
      }
      else
      {
        Application.LoadLevel( "MainMenu" );
      }
    }

    private void OnInterstitialLoaded()
    {
      Debug.Log( "OnInterstitialLoaded single player" );
      _isAdLoaded = true;
    }

    private void OnInterstitialFailedLoading()
    {
      Debug.Log( "OnInterstitialFailedLoading single player" );
      _isAdLoaded = false;
    }

    /// <summary>
    /// The single point where a shown ad's outcome is applied. It restarts or leaves according to
    /// the button that showed the ad.
    /// </summary>
    private void OnInterstitialClosed()
    {      
      if ( _isRestartGame )
      {
        Application.LoadLevel( "SinglePlayer" );
      }
      else
      {
        DoLeaveSinglePlayerAction();
      }
    }
  }
}
