/*
 * Exception type for cloud authentication failures, carrying no extra data.
 */
using System;

namespace Valrolin.mylife.Data.Desktop.Exceptions {
  public class cCloudAuthenticationException : Exception {
  }
}
