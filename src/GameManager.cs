/*
 * Runs the match timeline: a three-second ready countdown, then a 99-second game clock, then a
 * result decided by comparing the two houses' block counts. Both countdowns are published, so
 * views can subscribe before anything runs. Start connects the ready countdown. Its completion
 * switches the state to PLAYING, connects the game clock, plays the start jingle and, two seconds
 * later, starts the battle music. Separately, a house reaching zero blocks ends the match early in
 * favour of the other player.
 */
using System;
using UniRx;
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Both values are in seconds, and each countdown emits from its value down to 1.
        /// </summary>
        public const int GAME_TIME = 99;
        public const int READY_TIME = 3;

        public enum GameState
        {
            READYING,
            PLAYING
        }

        /// <summary>
        /// Player reads this through GetGameState and ignores all input until it becomes PLAYING.
        /// </summary>
        private GameState gameState = GameState.READYING;

        [SerializeField]
        private PlayerHouse player1House;

        [SerializeField]
        private PlayerHouse player2House;

        [SerializeField]
        private AudioSource startJingle;

        [SerializeField]
        private AudioSource battleBgm;

        [SerializeField]
        private AudioSource countDownSe;

        public IObservable<int> GameStartCountDownObservable
        {
            get { return gameStartCountDownObservable; }
        }

        private IConnectableObservable<int> gameStartCountDownObservable;

        public IObservable<int> GameTimeObservable
        {
            get { return gameTimeObservable; }
        }

        private IConnectableObservable<int> gameTimeObservable;

        private void Awake()
        {
            // With READY_TIME 3 this emits 3, 2 and 1 one second apart, then completes at the
            // three-second mark, when 0 would be emitted.
            gameStartCountDownObservable = Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                .Select(x => (int)(READY_TIME - x))
                .TakeWhile(x => x > 0)
                .Publish();

            gameTimeObservable = Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                .Select(x => (int)(GAME_TIME - x))
                .TakeWhile(x => x > 0)
                .Publish();

            // Each ready tick plays the countdown sound once.
            gameStartCountDownObservable.Subscribe(_ =>
            {
                countDownSe.PlayOneShot(countDownSe.clip);
            }, () =>
            {
                gameState = GameState.PLAYING;
                // Connecting here rather than in Awake or Start delays the game clock until the
                // ready countdown has finished. AddTo disposes the connection along with this
                // component.
                gameTimeObservable.Connect().AddTo(this);
                startJingle.Play();

                // Emits 2 and 1, then starts the battle BGM two seconds in, after the start jingle.
                Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                    .Select(x => (int)(2 - x))
                    .TakeWhile(x => x > 0)
                    .Subscribe(_ => { }, () => battleBgm.Play()).AddTo(this);
            }).AddTo(this);

            // When the game clock runs out, the music stops and the house with more blocks wins,
            // or the match is a draw when both counts are equal.
            gameTimeObservable
                .Subscribe(_ => { },
                    () =>
                    {
                        battleBgm.Stop();

                        if (player1House.BlockCount() == player2House.BlockCount())
                        {
                            ResultManager.Instance().Draw();
                        }
                        else if (player1House.BlockCount() > player2House.BlockCount())
                        {
                            ResultManager.Instance().Player1Win();
                        }
                        else
                        {
                            ResultManager.Instance().Player2Win();
                        }
                    }).AddTo(this);
        }

        void Start()
        {
            // Connected in Start, after every Awake, so subscriptions made in Awake are in place
            // before the first tick.
            gameStartCountDownObservable.Connect().AddTo(this);

            // Losing the last block ends the match for the other player without waiting for the
            // clock.
            player1House.BlockCountAsObservable()
                .Where(count => count == 0)
                .Subscribe(a =>
                {
                    battleBgm.Stop();
                    ResultManager.Instance().Player2Win();
                }).AddTo(this);

            player2House.BlockCountAsObservable()
                .Where(count => count == 0)
                .Subscribe(a =>
                {
                    battleBgm.Stop();
                    ResultManager.Instance().Player1Win();
                }).AddTo(this);
        }

        public GameState GetGameState()
        {
            return gameState;
        }

        private IObservable<int> CreateCountDownObservable(int CountTime)
        {
            return Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                .Select(x => (int)(CountTime - x))
                .TakeWhile(x => x > 0);
        }
    }
}
