internal delegate void HidVoidAction();
