/*
 * Wraps a StringBuilder with chained Append, Delete, Replace and Insert calls that take start and
 * end index pairs. Conversion between bytes and text goes through ewa.
 */
using System;
using System.Text;

namespace alviVia {
[System.Reflection.DefaultMember("Item")]
internal sealed class StringBuffer {
 [System.Runtime.CompilerServices.SpecialName]
 public int GetLength() {
  return s.Length;
 }
 [System.Runtime.CompilerServices.SpecialName]
 public void SetLength(int length) {
  // A shorter length truncates; a longer one pads with null characters.
  s.Length = length;
 }
 [System.Runtime.CompilerServices.SpecialName]
 public char GetItem(int index) {
  return s[index];
 }
 internal StringBuffer(string text) : this () {
  this.Append(text) ;
 }
 internal StringBuffer() {
  s = new System.Text.StringBuilder();
 }
 internal StringBuffer(int capacity) {
  s = new System.Text.StringBuilder(capacity) ;
 }
 internal void SetSize(int length) {
  SetLength(length) ;
 }
 public StringBuffer Append(byte value) {
  // Appends the number's decimal text, so 65 adds the two characters 6 and 5, not A.
  s.Append (value) ;
  return this;
 }
 public StringBuffer Append(object value) {
  // value must not be null, because ToString is called on it directly.
  return this.Append(value.ToString()) ;
 }
 public StringBuffer Append(StringBuffer other) {
  return this.Append(other.AsString()) ;
 }
 public StringBuffer Append(byte[] data) {
  return Append(data, 0, data.Length) ;
 }
 public StringBuffer Append(byte[] data, int offset, int count) {
  // Bytes are decoded with the encoding that ewa.i() returns.
  s.Append (ewa.i() .GetChars(data, offset, count)) ;
  return this;
 }
 public StringBuffer Append(string text) {
  s.Append (text) ;
  return this;
 }
 public StringBuffer Append(char value) {
  s.Append (value) ;
  return this ;
 }
 public StringBuffer Append(char[] chars, int offset, int count) {
  s.Append (chars, offset, count) ;
  return this ;
 }
 public StringBuffer Delete(int start, int end) {
  // end is exclusive: Delete(2, 5) removes three characters.
  s.Remove (start, end - start) ;
  return this ;
 }
 public char CharAt(int index) {
  return s[index];
 }
 public void SetCharAt(int index, char value) {
  s[index] = value ;
 }
 public byte[] ToBytes() {
  return ewa. BU(AsString()) ;
 }
 public string AsString() {
  return s.ToString() ;
 }
 public string Substring(int start, int length) {
  return s.ToString(start, length) ;
 }
 public int IndexOf(string text) {
  // Builds the whole string on every call, so each search on a long buffer copies it.
  return s.ToString() .IndexOf(text, System.StringComparison. Ordinal) ;
 }
 public int IndexOf(string text, int startIndex) {
  return s.ToString() .IndexOf(text, startIndex, System.StringComparison. Ordinal) ;
 }
 public StringBuffer Replace(int start, int end, string text) {
  // An invalid or empty range leaves the buffer unchanged and inserts nothing. On abcd, Replace(1,
  // 3, "xy") gives axyd.
  if (start >= 0 && start < end && end <= s.Length) {
   s.Remove(start, end - start) ;
   s.Insert(start, text) ;
  }
  return this ;
 }
 public StringBuffer Insert(int index, params char[] chars) {
  s.Insert (index, chars) ;
  return this ;
 }
 private System.Text.StringBuilder s;
}
}
