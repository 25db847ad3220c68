namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// The machine's own controls as a controller outside the VRI board drives and reads them.
  /// </summary>
  public interface IPhysicalController
  {
    bool Available { get; }

    bool Initialise();

    void SetTravelSpeed(double speed_proportion);
    void SetEndGun1(bool state);
    void SetEndGun2(bool state);

    double GetTravelSpeed();
    TravelDirection GetTravelDirection();
    IrrigatorMode GetIrrigatorMode();
    bool GetIrrigatingStatus();
    bool GetRunningStatus();
    double GetPressureValue();
    bool GetChemigating();
    bool GetACC1();
    bool GetACC2();
  }
}
