using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class LocationTrigger : MonoBehaviour //ОДИН из ТРИГГЕРОВ привязанный к часте ЛОКАЦИИ
{
    public bool IsPointChangeTrigger;
    private MapLocationInfo myLocation;

    void Start()
    {
        myLocation = GetComponentInParent<MapLocationInfo>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Avatar"))
        {
            if (!IsPointChangeTrigger) //Входные триггеры появления
            {
                //Если это первый вход в локацию
               if(!myLocation.MysteryMap.IsFirstInitBlockLevelsComplete)
                {
                    myLocation.ActivateLevels();
                    myLocation.MysteryMap.IsFirstInitBlockLevelsComplete = true;
                }
                //Если этот триггер был эндовым
                if(myLocation.IsEndLocation)
                {
                    //Отмена того что этот триггер эндовый
                    myLocation.IsEndLocation = false;
                    //Если это в прямом проходе, то переключаем локацию в активную
                    if (myLocation.IsLocationCanBeActive())
                    {
                        // Both highlight states are cleared before ACTIVE is set, so the location
                        // never keeps a SELECTED look alongside it.
                        myLocation.DiactivateSelected();
                        myLocation.DiactivateNotSelected();

                        myLocation.ActivateStateMode(MapLocationInfo.LocationMode.ACTIVE, false, false);
                    }
                    //Если это в обратном проходе и локация не выделенная - делаем ее ВЫДЕЛЕННОЙ
                    else if (myLocation.CurrentLocationMode != MapLocationInfo.LocationMode.SELECTED)
                    {
                        myLocation.ActivateStateMode(MapLocationInfo.LocationMode.SELECTED, false, false);
                    }
                    myLocation.ActivateLevels();
                }
                else
                {
                    myLocation.ActivateStateMode(MapLocationInfo.LocationMode.SELECTED, false, false);
                    
                }
            }
            else //Ставим точку где игрок откуда игрок ходил последний раз
            {
                // End locations do not count as a starting point for the last move.
                if(!myLocation.IsEndLocation)
                    myLocation.MysteryMap.LastGoingPoint = myLocation.LocationId;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Avatar"))
        {
            if (!IsPointChangeTrigger) //Выходные триггеры снятия
            {
                myLocation.DiactivateStateMode(false);
            }
            else //Ставим точку где игрок в последний раз заходил
            {
                myLocation.MysteryMap.LastLocation = myLocation.LocationId;
            }
        }
    }
}
