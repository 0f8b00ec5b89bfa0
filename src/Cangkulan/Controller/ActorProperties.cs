/*
 * Keeps each player's profile and seat state on the client and tells listeners when it changes.
 * ActorProperties holds stats, level, gems, seat, the owner flag and one equipped item ID per
 * ItemType. Its property setters, SetLevel and SetItem store the value, then call OnMyActorUpdated
 * and OnOtherActorUpdated if they are set. MyActorProperties adds the local player's session and
 * booster cards, and Initialize fills it from a server Hashtable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CangkulanServer.Game;
using ParameterCode = Cangkulan.Photon.Enums.ParameterCode;
using UnityEngine;
using UnityEngine.Events;

namespace Cangkulan.Controller
{
    [Serializable]
    public class MyActorProperties : ActorProperties
    {
        /// <summary>
        /// Not assigned anywhere in this class, so it stays null until other code sets it.
        /// </summary>
        public List<Card> CardOnHand;
        public List<Card> BoosterCard = new List<Card>();
        public string SessionID = string.Empty;

        /// <summary>
        /// Replaces the list reference instead of merging into it, then notifies only
        /// OnMyActorUpdated.
        /// </summary>
        public void AddBoosterCard(List<Card> boosters)
        {
            Debug.LogWarning("Booster Update");
            BoosterCard = boosters;
            if (OnMyActorUpdated != null)
                OnMyActorUpdated(this);
        }

        /// <summary>
        /// Reads each field from value by ParameterCode byte key. Most entries go through ToString
        /// and int.Parse, so a missing key throws and a string such as "12" becomes 12. Seat,
        /// IsReady and UseBooster are cast straight from object, so they must be a boxed int and
        /// boxed bools or the cast throws.
        /// </summary>
        public void Initialize(int index,string sessionId, int actorNumber, Hashtable value, UnityAction<ActorProperties, Card.CardEffect, bool> OnBoosterUse,List<Card> boosterCard, UnityAction<ActorProperties> onMyActorUpdated)
        {
            // Set first because the SeatIndex setter below already calls it, so the listener runs
            // there and again at the end.
            this.OnMyActorUpdated = onMyActorUpdated;
            _actorNumber = actorNumber;
            SessionID = sessionId;
            _actorName = value[(byte)ParameterCode.UserName].ToString();
            _level = int.Parse(value[(byte)ParameterCode.Level].ToString());
            _gems = int.Parse(value[(byte)ParameterCode.Gems].ToString());
            // Index 0 makes this actor the room owner; the field is written directly, so no
            // notification fires here.
            _isRoomOwner = index == 0;
            _level = int.Parse(value[(byte)ParameterCode.Level].ToString());
            _gems = int.Parse(value[(byte)ParameterCode.Gems].ToString());
            UserID = int.Parse(value[(byte)ParameterCode.UserID].ToString());
            FBID = value[(byte)ParameterCode.FBID].ToString ();
            WinCount = int.Parse(value[(byte)ParameterCode.Win].ToString());
            LoseCount = int.Parse(value[(byte)ParameterCode.Lose].ToString());
            Exp = int.Parse(value[(byte)ParameterCode.Exp].ToString());
            SeatIndex = (int)value[(byte)ParameterCode.Seat];
            IsReady = (bool)value[(byte)ParameterCode.IsReady];
            BoosterCard = boosterCard;
            // Reports the booster flag to OnBoosterUse, which may be null; UseBooster itself does
            // not call the update callbacks.
            UseBooster(OnBoosterUse, (bool)value[(byte)ParameterCode.UseBooster]);

            if (OnMyActorUpdated != null)
                OnMyActorUpdated(this);
        }
    }
    [Serializable]
    public class ActorProperties
    {
        public Texture2D ProfilePicture;
        [SerializeField]
        protected int _actorNumber;
        public int LoseCount;
        public int WinCount;
        public int Exp;

        [SerializeField]
        protected string _actorName = "no name";
        public int UserID;
        [SerializeField]
        protected int _level;
        [SerializeField]
        protected int _gems;
        [SerializeField]
        protected int _seatIndex;
        [SerializeField]
        protected bool _isRoomOwner;

        public bool IsReady;
        public bool IsUsingBooster;
        public string FBID=string.Empty;
        public Dictionary<byte,int> Items=new Dictionary<byte, int>();

        public UnityAction<ActorProperties> OnOtherActorUpdated;
        public UnityAction<ActorProperties> OnMyActorUpdated;

        public UnityAction<int,int> OnLevelUp;

        public ActorProperties(int level,int gems) : this()
        {
            _level = level;
            _gems = gems;
            //actor initialized from post request
        }

        /// <summary>
        /// Adds one entry per ItemType value, with -1 as the no-item ID; Add throws if two ItemType
        /// members share a value.
        /// </summary>
        public ActorProperties()
        {
            foreach (ItemType type in Enum.GetValues(typeof(ItemType))){
                Items.Add((byte)type,-1);
            }
        }

        /// <summary>
        /// Fills Items the same way; no other field is set, so each keeps its declared default.
        /// </summary>
        public ActorProperties(string sessionId, int actorNumber, Hashtable properties,UnityAction<ActorProperties> del)
        {
            foreach (ItemType type in Enum.GetValues(typeof(ItemType))){
                Items.Add((byte)type,-1);
            }
        }

        /// <summary>
        /// Percentage from 0 to 100: 3 wins and 1 loss give 3 / 4 * 100 = 75. The zero check
        /// returns 0 instead of computing 0 / 0, which as float would give NaN.
        /// </summary>
        public float WinRate {
            get{return TotalMatch == 0 ? 0f : (float)WinCount / TotalMatch * 100;}
        }

        public int TotalMatch{
            get{ return WinCount + LoseCount; }
        }

        public int Level 
        { 
            get { return _level; }
        }

        public void SetLevel(int level){
            SetLevel (level, 0);
        }
        /// <summary>
        /// OnLevelUp fires only when the new level is positive, the old level is non-zero, the
        /// level changes (up or down) and levelUpGem is non-zero. From 4, SetLevel(5, 100) fires
        /// OnLevelUp(5, 100), while the one-argument overload passes 0 and never fires it. The
        /// level is stored and both update callbacks run in every case.
        /// </summary>
        public void SetLevel(int level,int levelUpGem){
            if(level>0 && this._level!=0 && this._level!=level){
                if(levelUpGem!=0){
                    Debug.LogWarning ("Level Up!!!");
                    if(OnLevelUp!=null)
                        OnLevelUp(level,levelUpGem);
                }
            }
            _level=level;
            if(OnMyActorUpdated!=null)
                OnMyActorUpdated(this);
            if(OnOtherActorUpdated!=null)
                OnOtherActorUpdated(this);
        }

        public int Gems { 
            get { return _gems; }
            // No range check: any value, negative included, is stored and announced to both
            // listeners.
            set { 
                Debug.Log(value);

                _gems = value;

                if(OnMyActorUpdated!=null)
                    OnMyActorUpdated(this);
                if(OnOtherActorUpdated!=null)
                    OnOtherActorUpdated(this);
            }
        }

        public int SeatIndex { 
            get { return _seatIndex; }
            set 
            { 
                _seatIndex = value;
                if(OnMyActorUpdated!=null)
                    OnMyActorUpdated(this);
                if(OnOtherActorUpdated!=null)
                    OnOtherActorUpdated(this);
            }
        }

        public string ActorName { 
            get { return _actorName; }
            set { 
                _actorName = value;
                if(OnMyActorUpdated!=null)
                    OnMyActorUpdated(this);
                if(OnOtherActorUpdated!=null)
                    OnOtherActorUpdated(this);
            }
        }

        public int ActorNumber { 
            get { return _actorNumber; }
            set { 
                _actorNumber = value; 
                if(OnMyActorUpdated!=null)
                    OnMyActorUpdated(this);
                if(OnOtherActorUpdated!=null)
                    OnOtherActorUpdated(this);
            }
        }

        public bool IsRoomOwner { 
            get { return _isRoomOwner; }
            set { 
                _isRoomOwner = value; 
                if(OnMyActorUpdated!=null)
                    OnMyActorUpdated(this);
                if(OnOtherActorUpdated!=null)
                    OnOtherActorUpdated(this);
            }
        }

        /// <summary>
        /// Calls OnBoosterUse on every call, even when use matches the current flag.
        /// </summary>
        public void UseBooster(UnityAction<ActorProperties, Card.CardEffect, bool> OnBoosterUse,bool use){
            IsUsingBooster = use;
            if (OnBoosterUse != null)
                OnBoosterUse(this, Card.CardEffect.NormalCard, use);
        }

        /// <summary>
        /// Throws KeyNotFoundException if the type has no entry; the constructors add every
        /// ItemType, so an unset item reads as -1.
        /// </summary>
        public int GetItemID(ItemType type){
            return Items[(byte)type];
        }

        public void SetItem(ItemType type,int itemID){
            if (!Items.ContainsKey ((byte)type)) {
                Debug.Log("Not contain item");
                Items.Add ((byte)type, -1);

            } 
            Debug.Log ("Set item "+type+" to id: "+itemID);
            Items [(byte)type] = itemID;
            if (OnMyActorUpdated != null)
                OnMyActorUpdated (this);
            if (OnOtherActorUpdated != null)
                OnOtherActorUpdated (this);
        }
    }
}
