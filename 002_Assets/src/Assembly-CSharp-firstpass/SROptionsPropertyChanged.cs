// The type of SROptions.PropertyChanged (it ships with SRDebugger's options template).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
