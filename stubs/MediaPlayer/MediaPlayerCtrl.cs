// Stands in for Easy Movie Texture's MediaPlayerCtrl and MediaPlayerFullScreenCtrl: a video that loads, plays on simulated time, then ends.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	// How long every video plays, in simulated seconds; set by the host or a test.
	public static float StandInDuration = 3f;

	public string m_strFileName;
	public bool m_bFullScreen;
	public bool m_bSupportRockchip;
	public bool m_bLoop;
	public bool m_bAutoPlay = true;
	public bool m_bInit;

	private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
	private bool _loading;
	private float _position;

	public MEDIAPLAYER_STATE GetCurrentState() { return _state; }

	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		_state = MEDIAPLAYER_STATE.NOT_READY;
		_position = 0f;
		_loading = true;
	}

	public void Play()
	{
		if (_state == MEDIAPLAYER_STATE.NOT_READY || _state == MEDIAPLAYER_STATE.ERROR)
			return;
		if (_state == MEDIAPLAYER_STATE.END)
			_position = 0f;
		_state = MEDIAPLAYER_STATE.PLAYING;
	}

	public void UnLoad()
	{
		_loading = false;
		_position = 0f;
		_state = MEDIAPLAYER_STATE.NOT_READY;
	}

	// Loading finishes on the frame after Load; playback advances by Time.deltaTime.
	void Update()
	{
		if (_loading)
		{
			_loading = false;
			_state = string.IsNullOrEmpty(m_strFileName) ? MEDIAPLAYER_STATE.ERROR : MEDIAPLAYER_STATE.READY;
			if (_state == MEDIAPLAYER_STATE.READY && m_bAutoPlay)
				Play();
		}
		else if (_state == MEDIAPLAYER_STATE.PLAYING)
		{
			_position += Time.deltaTime;
			if (_position >= StandInDuration)
			{
				if (m_bLoop)
					_position = 0f;
				else
					_state = MEDIAPLAYER_STATE.END;
			}
		}
	}
}

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
	public GameObject m_objVideo;
}
