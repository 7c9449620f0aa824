#include "tvalue6.h"
