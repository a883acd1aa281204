namespace calravia.Common.Entities.Configurators
{
    /// <summary>
    /// SurvCameraMode is "0" when the zone is not watched by a camera.
    /// </summary>
    public class AlarmZone : Alarm
    {
        public AlarmZone(string description, int number) : base(description, number)
        {
            SurvCameraMode = "0";
        }

        public string SurvCameraMode { get; set; }
    }
}
