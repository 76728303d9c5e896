// The missions, in the order of the mission menu (button i is mission i + 1).
public enum MissionNumber
{
    Undefined = 0,
    M01_Gold_Fever_Tutorial = 1,
    M_Demo = 2
}
