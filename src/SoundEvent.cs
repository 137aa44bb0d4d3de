using UnityEngine;

//NGUI 전용임. NGUI를 안쓰는 경우 OngameObject 컴포넌트 and 컴포넌트 참조 하는 곳의 NGUI 관련 이벤트 함수들도 수정이 필요함.
public class SoundEvent : MonoBehaviour 
{
  //사운드 실행 조건을 listing 한다.
  public eSoundType SoundType;

  public AudioClip SoundPreFab;
  public float SoundVolume = 1f;

  void OnEnable ()
  {
    if (SoundType == eSoundType.Active)
      Singleton<TableManager>.Instance.SoundPlay(SoundPreFab, SoundVolume);
  }

  void OnDisable()
  {
    if (SoundType == eSoundType.Disable)
      Singleton<TableManager>.Instance.SoundPlay(SoundPreFab, SoundVolume);
  }

  void OnPress(bool isPressed)
  {
    // Plays on press-down only, not on release.
    if (isPressed && SoundType == eSoundType.Press)
      Singleton<TableManager>.Instance.SoundPlay(SoundPreFab, SoundVolume);
  }

  void OnClick()
  {
    // Each sound goes through Singleton<TableManager>.Instance, which creates a TableManager if
    // none exists.
    if (SoundType == eSoundType.Click)
      Singleton<TableManager>.Instance.SoundPlay(SoundPreFab, SoundVolume);
  }
}
